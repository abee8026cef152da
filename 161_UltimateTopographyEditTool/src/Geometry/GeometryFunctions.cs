namespace UltimateTopographyEditTool.Geometry
{
    /// <summary>
    /// The tool's comparison tolerance of plan coordinates (feet), as its general epsilon.
    /// </summary>
    internal static class GeometryFunctions
    {
        public const double COMPARASION_EPSILON = GeneralConsts.Epsilon;
    }
}
