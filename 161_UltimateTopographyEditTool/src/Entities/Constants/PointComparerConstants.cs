namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The distance under which the sketch coordination points count as the same point.
    /// </summary>
    internal static class PointComparerConstants
    {
        public const double BetweenPointsTolerance = 0.001;
    }
}
