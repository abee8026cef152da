using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Loads and saves slope settings per document.
/// </summary>
internal interface ISlopeSettingsStore
{
    SlopeSettings LoadSlopeSettings(Document doc);

    void SaveSlopeSettings(Document doc, SlopeSettings settings);
}
