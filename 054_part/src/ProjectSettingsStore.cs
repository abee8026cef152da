using Autodesk.Revit.DB;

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
