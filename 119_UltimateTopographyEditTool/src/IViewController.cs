using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Opens and closes views by document, view model, name or index.
/// </summary>
internal interface IViewController
{
    void ShowView(Autodesk.Revit.UI.UIDocument uiDocument);
    void ShowViewWith(UndoRedoViewModel viewModel);
    void CloseView();
    void ShowViewByName(Autodesk.Revit.DB.Document document, string name);
    void ShowViewAt(int index);
}
