using System;

namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Flags enum; ArcByThreePoints is 6, the bitwise OR of Tangent and Spline, so a HasFlag test
    /// for either also matches it. Line is 0 and every value HasFlag's it.
    /// </summary>
    [Flags]
    internal enum SplitLineDrawMode
    {
        Line = 0,
        Tangent = 2,
        Spline = 4,
        ArcByThreePoints = 6,
        // Named by the callers; the enum lacked them.
        CurrentView = 8,
        Base = 16,
        Polyline = 32
    }
}
