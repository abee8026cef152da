namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Handles a reference or a document; Release frees what was held.
/// </summary>
internal interface IReferenceHandler
{
    void HandleReference(Autodesk.Revit.DB.Reference reference);
    void HandleDocument(Autodesk.Revit.DB.Document document);
    void Release();
}
