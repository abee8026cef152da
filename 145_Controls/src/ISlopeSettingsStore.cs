using Autodesk.Revit.DB;

/// <summary>
/// Loads and saves slope settings per document.
/// </summary>
internal interface ISlopeSettingsStore
{
    SlopeSettings LoadSlopeSettings(Document doc);

    void SaveSlopeSettings(Document doc, SlopeSettings settings);
}
