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
        // The contour kinds that the data factories read (ContourType 0, 1, 2) under the names they use.
        BaseContour = Single,
        MainContour = Bounded,
        SecondaryContour = Unbounded
    }
}
