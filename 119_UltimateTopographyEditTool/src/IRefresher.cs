namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Refresh either with no arguments or for a document.
/// </summary>
internal interface IRefresher
{
    void Refresh();
    void RefreshFor(Autodesk.Revit.DB.Document document);
}
