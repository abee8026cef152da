/*
 * Bases an elevation can be measured from, such as base points, origin, level or surface, plus
 * Ignore, NoChange and None. Values run without gaps from 0 to 14.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum ElevationType
    {
        ProjectBasePoint = 0,
        SurveyPoint = 1,
        InternalOrigin = 2,
        Relative = 3,
        Level = 4,
        // Named by the callers; the enum lacked them.
        CovrBottom = 5,
        FFL = 6,
        Ignore = 7,
        NoChange = 8,
        None = 9,
        RelativeInternalOrigin = 10,
        RelativeToSurface = 11,
        Toposolid = 12,
        Absolute = 13,
        AbsoluteHight = 14
    }
}
