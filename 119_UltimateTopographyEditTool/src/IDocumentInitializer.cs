namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Preparation either with no arguments or for a given document.
/// </summary>
internal interface IDocumentInitializer
{
    void Prepare();
    void PrepareFor(Autodesk.Revit.DB.Document document);
}
