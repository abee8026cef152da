/*
 * Test command that looks up the element with a fixed id in the active document and, treating it
 * as a view, makes it the active view. TransactionMode.Manual means Revit opens no transaction
 * around it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ColorAnalyseCommonSchemas.TestExternalCommands
{
    [Transaction(TransactionMode.Manual)]
    public class Test2 : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, 
            ref string message, 
            ElementSet elements)
        {
            ElementId templateId = new ElementId(2901 );
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Element template = doc.GetElement(templateId);
            commandData.Application.ActiveUIDocument.ActiveView = template as View;
            return Result.Succeeded;

        }
    }
}
