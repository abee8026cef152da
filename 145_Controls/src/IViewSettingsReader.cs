using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns a LinkAwareExportContext built from the view.
/// </summary>
internal interface IViewSettingsReader
{
    LinkAwareExportContext ReadViewSettings(View view);
}
