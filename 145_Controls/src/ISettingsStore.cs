using Autodesk.Revit.DB;

/// <summary>
/// Loads and saves edit settings per document.
/// </summary>
internal interface ISettingsStore
{
    EditSettings LoadSettings(Document doc);

    void SaveSettings(Document doc, EditSettings settings);
}
