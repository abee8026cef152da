using Autodesk.Revit.DB;

/// <summary>
/// Loads and saves repository settings per document.
/// </summary>
internal interface ISettingsRepository
{
    RepositorySettings LoadRepository(Document doc);

    void SaveRepository(Document doc, RepositorySettings settings);
}
