namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Origin that an elevation is measured from.
    /// </summary>
    internal enum ElevationType
    {
        ProjectBasePoint = 0,
        SurveyPoint = 1,
        InternalOrigin = 2,
        Relative = 3,
        Level = 4,
        // The settings' absolute height is measured from the internal origin.
        Absolute = InternalOrigin,
        AbsoluteHight = InternalOrigin,
        CovrBottom = 5
    }
}
