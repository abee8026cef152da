using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Loads and saves repository settings per document.
/// </summary>
internal interface ISettingsRepository
{
    RepositorySettings LoadRepository(Document doc);

    void SaveRepository(Document doc, RepositorySettings settings);
}
