using Autodesk.Revit.DB;

internal interface ISettingsStore
{
    /// <summary>
    /// Saves slope connection settings into the document; Load reads them back.
    /// </summary>
    void SaveProvider(Document document, SlopeConnectionSettings settings);

    SlopeConnectionSettings Load(Document document);
}
