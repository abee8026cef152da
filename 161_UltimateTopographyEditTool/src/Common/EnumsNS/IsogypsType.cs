namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Contour line kinds: single, bounded or unbounded.
    /// </summary>
    internal enum IsogypsType
    {
        Single = 0,
        Bounded = 1,
        Unbounded = 2,
        // Named by the callers; the enum lacked them.
        BaseContour = 3,
        MainContour = 4,
        SecondaryContour = 5
    }
}
