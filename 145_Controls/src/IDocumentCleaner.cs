using Autodesk.Revit.DB;

internal interface IDocumentCleaner
{
    void Clean();
    /// <summary>
    /// One overload takes a document, one takes none.
    /// </summary>
    void Clean(Document p0);
}
