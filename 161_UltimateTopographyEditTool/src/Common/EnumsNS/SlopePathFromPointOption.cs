namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether a slope path keeps its end elevation or its slope.
    /// </summary>
    internal enum SlopePathFromPointOption
    {
        FixEndElevation = 0,
        FixSlope = 1,
        // Named by the callers; the enum lacked them.
        PointsArray = 2,
        EndElevation = 3,
        Slope = 4
    }
}
