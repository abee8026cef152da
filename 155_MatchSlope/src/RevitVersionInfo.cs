/*
 * Caches the host application's version year, parsed once by InitializeVersion, for later checks.
 */
using Autodesk.Revit.UI;
using System.Globalization;
using System.Linq;

internal static class RevitVersionInfo
{
    private static int? versionAsInt;

    public static void InitializeVersion(UIApplication uiApplication)
    {
        int versionNumber;
        // A version string that is not an integer leaves the cached value null.
        if (!int.TryParse(uiApplication.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out versionNumber))
        {
            versionAsInt = null;
        }
        else
        {
            versionAsInt = versionNumber;
        }
    }

    public static int? GetVersion()
    {
        return versionAsInt;
    }

    public static bool IsRevitYearAbove2023()
    {
        // An unparsed or not-yet-initialized version counts as not above 2023. For example, 2024
        // gives true and 2023 gives false.
        if (versionAsInt == null)
        {
            return false;
        }
        return versionAsInt > 2023;

    }
}
