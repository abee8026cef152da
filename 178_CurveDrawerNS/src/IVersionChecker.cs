using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Which curve intersection method the running product version allows (VersionChecker).
/// </summary>
public interface IVersionChecker
{
    void Init(UIControlledApplication uiApplication);

    bool IsNewCurveIntersectionMethodAvailable();
}
