namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The internal origin's elevation (the base of absolute elevations) and the tolerance under
    /// which lengths and values count as equal.
    /// </summary>
    internal static class CommonStatics
    {
        public const double InternalOriginElevation = 0.0;
        public const double Tolerance = 1e-9;
    }
}
