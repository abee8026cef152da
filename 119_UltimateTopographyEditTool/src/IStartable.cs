namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Start either with no arguments or for a specific document.
/// </summary>
internal interface IStartable
{
    void Start();
    void StartFor(Autodesk.Revit.DB.Document document);
}
