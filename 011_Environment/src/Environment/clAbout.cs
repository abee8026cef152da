/*
 * Revit external command marked for manual transaction and regeneration modes. Its Execute returns
 * Succeeded at once, without reading its arguments or touching the model.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Interop;

namespace Environment
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class clAbout : IExternalCommand
    {
        private UIApplication m_app;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
