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
