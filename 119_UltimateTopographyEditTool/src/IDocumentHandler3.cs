namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Handles a document or a surface kind.
/// </summary>
internal interface IDocumentHandler3
{
    void HandleDocument(Autodesk.Revit.DB.Document document);
    void HandleArgs(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind);
}
