/*
 * Registers a Revit external command whose Execute does no work and reports success; with manual
 * transaction mode, any model change would need its own transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace Environment
{
    #region Configure
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class clConfigure : IExternalCommand
    {
        Autodesk.Revit.UI.UIApplication apd;

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
           
            // Returning Succeeded tells Revit the command completed, so message is never read.
            return Result.Succeeded;


        }
    }
    #endregion
}
