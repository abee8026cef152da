/// <summary>
/// Handles a reference or a document; Release frees what was held.
/// </summary>
internal interface IReferenceHandler
{
    void HandleReference(Autodesk.Revit.DB.Reference reference);
    void HandleDocument(Autodesk.Revit.DB.Document document);
    void Release();
}
