/*
 * Manual-transaction external command whose Execute does nothing and always reports success to
 * Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MeshProcessing.ExternalCommandsNS;

[Transaction(TransactionMode.Manual)]
public class SimpleTestCommandNS : IExternalCommand
{
    #region External command implementation 
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        return Result.Succeeded;
    }
    #endregion
}
