using Autodesk.Revit.DB;

internal interface ICleanup
{
    void Cleanup();

    /// <summary>
    /// One overload works without a document, the other is tied to one.
    /// </summary>
    void Cleanup(Document document);
}
