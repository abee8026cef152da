namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Opens a document.
/// </summary>
internal interface IDocumentOpener
{
    void OpenDocument(Autodesk.Revit.UI.UIDocument uiDocument);
}
