namespace ModifyTopography.Common.Settings
{
    /// <summary>
    /// The tool's geometry tolerances (internal units, feet). The shared names take the values the
    /// maker's alignment tool uses (AlignmentCreator.Geometry.GeometrySettings).
    /// </summary>
    internal static class GeometrySettings
    {
        public static double ShortCurveTolerance = 0.0026;
        public static double EpsilonTolerance = 0.000001;
        public static int RoundValue = 6;
        /// <summary>Decimals of the plan coordinates when points are matched by XY.</summary>
        public static int ToleranceXY = 3;
        public static double BoundingBoxOffset = 1;
        /// <summary>Scale from the inflation angle component to the inflation angle.</summary>
        public static double InflationFactor = 1;
        /// <summary>Parameter step when a spline is sampled (0..1).</summary>
        public static double TessellateFactor = 0.05;
    }
}
