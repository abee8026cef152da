using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SettingsStore : ISettingsStore22
{
    public SettingsStore()
    {
    }

    /// <summary>
    /// Both calls go through the same holder type, so reading and writing use the same storage.
    /// </summary>
    public FaceElevationOptions GetSettings(Document document) => new SchemaGuidHolder2().fdb(document);

    public void SetSettings(Document document, FaceElevationOptions options) => new SchemaGuidHolder2().fdb(document, options);
}
