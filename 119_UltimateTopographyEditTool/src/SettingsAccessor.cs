using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SettingsAccessor : IRecordStore2
{
    public SettingsAccessor()
    {
    }

    /// <summary>
    /// Settings are loaded from and saved to the given document, so each document keeps its own
    /// options.
    /// </summary>
    public AddLinesOptions GetRecords(Document doc)
    {
        return new ToolIdentity2().Load(doc);
    }

    public void SetRecords(Document doc, AddLinesOptions options)
    {
        new ToolIdentity2().Save(doc, options);
    }
}
