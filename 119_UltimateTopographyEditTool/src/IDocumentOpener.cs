/// <summary>
/// Opens a document.
/// </summary>
internal interface IDocumentOpener
{
    void OpenDocument(Autodesk.Revit.UI.UIDocument uiDocument);
}
