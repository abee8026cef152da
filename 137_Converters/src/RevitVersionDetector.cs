/*
 * Reads the Revit version number once and stores two threshold flags. For example, "2024" sets
 * both flags, while "2023" sets only the 2023 flag.
 */
using System.Globalization;
using Autodesk.Revit.UI;

class RevitVersionDetector : ToposolidSettings
{
    private bool _is2024;

    private bool _is2023;

    public RevitVersionDetector()
    {
    }
    

    public void Resolve(UIApplication uiApplication)
    {
        // The version text is parsed with invariant culture, and on parse failure both flags keep
        // their current values, which are false on a new instance.
        if (!int.TryParse(uiApplication.Application.VersionNumber,NumberStyles.Any, CultureInfo.InvariantCulture, out var revitVersionNumber))
        {
            return;
        }
        Set2024(revitVersionNumber >= 2024);
        Set2023(revitVersionNumber >= 2023);
    }
    public bool IsVersion2024Plus()
    {
        return _is2024;
    }

    private void Set2024(bool value)
    {
        _is2024 = value;
    }

    public bool IsVersion2023Plus()
    {
        return _is2023;
    }

    private void Set2023(bool value)
    {
        _is2023 = value;
    }
}
