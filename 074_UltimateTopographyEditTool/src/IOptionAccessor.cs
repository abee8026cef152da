using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on StoredDataProvider, its implementation.
/// </summary>
internal interface IOptionAccessor
{
    PlacementOptions AccessOptions(Document document);
    void AccessOptions(Document document, PlacementOptions options);
}
