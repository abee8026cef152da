using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SettingsAccessor, its implementation.
/// </summary>
internal interface IRecordStore2
{
    AddLinesOptions GetRecords(Document doc);
    void SetRecords(Document doc, AddLinesOptions options);
}
