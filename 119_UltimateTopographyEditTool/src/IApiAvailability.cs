/// <summary>
/// Init must run before the availability queries.
/// </summary>
internal interface IApiAvailability
{
    void Init(Autodesk.Revit.UI.UIControlledApplication application);
    bool IsDeleteThrowAPIAvailable();
    bool IsPluralAddingPointsAvailable();
    bool IsNewCurveIntersectionMethodAvailable();
}
