using Autodesk.Revit.DB;

/// <summary>
/// Prepares a document before the tools use it.
/// </summary>
internal interface IDocumentSetup
{
    void Setup();
    /// <summary>
    /// The overload without arguments prepares the current document.
    /// </summary>
    void Setup(Document document);
}
