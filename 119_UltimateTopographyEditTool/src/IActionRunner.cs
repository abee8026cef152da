namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Runs an action either with no arguments or for a document and surface kind.
/// </summary>
internal interface IActionRunner
{
    void Run();
    void RunWithArgs(Autodesk.Revit.DB.Document document, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind);
}
