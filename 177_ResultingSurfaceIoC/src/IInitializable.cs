using Autodesk.Revit.DB;

internal interface IInitializable
{
    void Initialize();

    /// <summary>
    /// Returns whether initialisation succeeded for this document, unlike Initialize, which returns
    /// nothing.
    /// </summary>
    bool TryInitialize(Document document);
}
