/// <summary>
/// The base an elevation option is measured from: a base point, the internal origin, an existing
/// surface, or a level.
/// </summary>
internal enum ElevationType
{
    ProjectBasePoint,
    SurveyPoint,
    InternalOrigin,
    Relative,
    Level
}
