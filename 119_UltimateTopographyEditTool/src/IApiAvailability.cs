namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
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
