/*
 * A Revit command that looks up the element with a fixed id in the active document and makes it
 * the active view. The as-cast gives null when that element is missing or is not a View.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ColorAnalyseCommonSchemas.TestExternalCommands {
    [Transaction(TransactionMode.Manual)]
    public class Test2 : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            ElementId elemId = new ElementId(2901);
            Document doc = commandData.Application.ActiveUIDocument.Document;

            commandData.Application.ActiveUIDocument.ActiveView = doc.GetElement(elemId) as View;

            return Result.Succeeded;
        }
    }
}
