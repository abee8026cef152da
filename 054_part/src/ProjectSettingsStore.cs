using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ProjectSettingsStore : IProjectSettingsStore
{
    public ElevationSettings Load(Document document)
    {
        return new ElevationSettingsSerializer().Read(document);
    }

    /// <summary>
    /// A null settings object is ignored, leaving stored settings unchanged.
    /// </summary>
    public void Save(Document document, ElevationSettings settings)
    {
        if (settings == null)
            return;

        new ElevationSettingsSerializer().Write(document, settings);
    }
}
