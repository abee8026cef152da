using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Loads and saves edit settings per document.
/// </summary>
internal interface ISettingsStore
{
    EditSettings LoadSettings(Document doc);

    void SaveSettings(Document doc, EditSettings settings);
}
