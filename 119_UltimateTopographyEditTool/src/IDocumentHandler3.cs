/// <summary>
/// Handles a document or a surface kind.
/// </summary>
internal interface IDocumentHandler3
{
    void HandleDocument(Autodesk.Revit.DB.Document document);
    void HandleArgs(TopographyEnums.SurfaceKind surfaceKind);
}
