using Autodesk.Revit.DB;

internal interface IDocumentCommitter
{
    void Commit();
    /// <summary>
    /// One overload takes a document, one takes none.
    /// </summary>
    void Commit(Document p0);
}
