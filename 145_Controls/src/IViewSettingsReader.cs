using Autodesk.Revit.DB;

/// <summary>
/// Returns a LinkAwareExportContext built from the view.
/// </summary>
internal interface IViewSettingsReader
{
    LinkAwareExportContext ReadViewSettings(View view);
}
