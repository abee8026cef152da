using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on DocumentDataAccessor2, its implementation.
/// </summary>
internal interface IInfoStore
{
    ContourOptions GetInfo(Document document);
    void SetInfo(Document document, ContourOptions useList);
}
