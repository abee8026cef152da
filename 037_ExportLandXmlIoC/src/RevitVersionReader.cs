/*
 * Parses the host application's version string and answers threshold questions from the cached
 * number. Every check returns false until ReadRevitVersion has run, and also when the string is
 * not an integer.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;
using System.Globalization;

internal sealed class RevitVersionReader : IRevitVersionDetector
{
    private int? _versionNumber;
    public void ReadRevitVersion(UIApplication uiApplication)
    {
        bool integerConvertResult = int.TryParse(uiApplication.Application.VersionNumber,
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out int versionNumber);
        // For example, a version string of 2024 makes IsAfterRevit2023 true, IsRevit2021OrLater
        // true and IsAfterRevit2025 false.
        _versionNumber = integerConvertResult ? versionNumber : default(int?);
    }

    public int? GetVersion()
    {
        return _versionNumber;
    }

    public bool IsAfterRevit2023()
    {
        if (!_versionNumber.HasValue)
            return false;

        return _versionNumber.Value > 2023;
    }

    public bool IsRevit2021OrLater()
    {
        if (!_versionNumber.HasValue)
            return false;

        return _versionNumber.Value >= 2021;
    }

    public bool IsAfterRevit2025()
    {
        if (!_versionNumber.HasValue)
            return false;

        return _versionNumber.Value > 2025;
    }
}
