using Autodesk.Revit.DB;

internal interface ICommitter
{
    /// <summary>
    /// Commits work to the given document.
    /// </summary>
    void Commit(Document document);
}
