namespace UltimateTopographyEditTool
{
    /// <summary>
    /// Points nearer than this gap (in feet) are merged into one, as the curve tessellator merges
    /// its points.
    /// </summary>
    internal static class UniversalVariables
    {
        public const double MinimumGabForPointToBeDifferentInFeet = 0.1;
    }
}
