/// <summary>
/// Preparation either with no arguments or for a given document.
/// </summary>
internal interface IDocumentInitializer
{
    void Prepare();
    void PrepareFor(Autodesk.Revit.DB.Document document);
}
