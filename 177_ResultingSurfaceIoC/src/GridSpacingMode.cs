namespace ResultingSurfaceIoC;

/// <summary>
/// How the points of a preliminary grid are spaced: the first grid, periodically by a step, partly periodically, or a
/// fixed count of rows and columns.
/// </summary>
internal enum GridSpacingMode
{
    Initial,
    Periodical,
    SemiPeriodical,
    FixedCount
}
