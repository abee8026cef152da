/*
 * Revit command body that reads the active document, collects the ids of non-type topography
 * surface elements, then opens and commits a transaction and reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace TestExtractingScetchLines {
  /// <summary>
  /// Manual mode means Revit opens no transaction for the command, so any model change must happen
  /// inside its own `Transaction`, as below.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class ExtractLinesCommand {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
      var uiApp = commandData.Application;
      var uiDoc = uiApp.ActiveUIDocument;
      var app = uiApp.Application;
      var sel = uiDoc.Selection;
      var doc = uiDoc.Document;

      var ElementIds = new FilteredElementCollector(doc)
        .WhereElementIsNotElementType()
        .OfCategory(BuiltInCategory.INVALID)
        .OfClass(typeof(TopographySurface)).ToElementIds();

      using (Transaction t = new Transaction(doc)) {
        t.Start("");
        t.Commit();
      }
      return Result.Succeeded;
    }
  }
}
