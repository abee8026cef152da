using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ProfileRepository, its implementation.
/// </summary>
internal interface IToolDataStore
{
    ElevationSettings2 GetToolData(Document document);
    void SetToolData(Document document, ElevationSettings2 settings);
}
