namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(PointBaseKind) is ProjectBasePoint.
/// </summary>
internal enum PointBaseKind
{
    ProjectBasePoint = 0,
    SurveyPoint = 1,
    InternalOrigin = 2,
    Relative = 3,
    Level = 4,
}
