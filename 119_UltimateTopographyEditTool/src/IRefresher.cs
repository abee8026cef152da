/// <summary>
/// Refresh either with no arguments or for a document.
/// </summary>
internal interface IRefresher
{
    void Refresh();
    void RefreshFor(Autodesk.Revit.DB.Document document);
}
