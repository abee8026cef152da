using System.Globalization;
using Autodesk.Revit.UI;

namespace CurveDrawerNS.Entities.VersionCheckerNS;

/// <summary>
/// Decides once, at startup, which curve intersection method may be used for the running product
/// version.
/// </summary>
public class VersionChecker: IVersionChecker
{
    private bool _isNewCurveIntersectionMethodAvailable;
    
    public VersionChecker()
    {
    }


    public void Init(UIControlledApplication uiApplication)
    {
        // Reset first, so any early return below leaves the older method selected.
        _isNewCurveIntersectionMethodAvailable = false;
        var buildNumber = GetVersionNumber(uiApplication);
        // A version number that is not an integer keeps the older method.
        if (buildNumber is null)
        {
            return;
        }
            
        _isNewCurveIntersectionMethodAvailable = IsNewCurveIntersectionMethodAvailable(buildNumber.Value);
    }
    
    private static bool IsNewCurveIntersectionMethodAvailable(int buildNumber)
    {
        // Strict comparison: 2025 itself gives false and 2026 gives true.
        var result = buildNumber > 2025;
        return result;
    }

    private static int? GetVersionNumber(UIControlledApplication uiApplication)
    {
        string buildNumberStr = uiApplication.ControlledApplication.VersionNumber;
        
        // NumberStyles.Any with the invariant culture, so the result does not depend on the user's
        // regional settings.
        bool hasDesiredResult = int.TryParse(buildNumberStr, NumberStyles.Any, CultureInfo.InvariantCulture, out int buildNumberInteger);
        int? result = hasDesiredResult ? buildNumberInteger : null;
            
        return result;
    }
    
    /// <summary>
    ///     23.1.1.44802 Second element (index 1) - its necessary version number
    /// </summary>
    private static int? GetVersionBuild(UIControlledApplication uiApplication)
    {
        // for example 20230906_1100(x64)
        string buildNumberStr = uiApplication.ControlledApplication.VersionBuild;
        string[] splittedBuildNumber = buildNumberStr.Split('.');
        int? result = null;
        // A string without a dot, such as the date-and-time form above, yields null.
        if (splittedBuildNumber.Length >= 2)
        {
            bool hasDesiredResult = int.TryParse(splittedBuildNumber[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int versionBuild);
            result = hasDesiredResult ? versionBuild : null;
        }
            
        return result;
    }


    /// <summary>
    ///     Тот метод пересечения кривых, который использовался до версии 2025 дает плохое пересечение кривых когда из
    ///     EnvTriangle.TriangleLink
    ///     оказывается более одного ребра.
    /// </summary>
    public bool IsNewCurveIntersectionMethodAvailable()
    {
        // Stays false until Init has run.
        return _isNewCurveIntersectionMethodAvailable;
    }
}
