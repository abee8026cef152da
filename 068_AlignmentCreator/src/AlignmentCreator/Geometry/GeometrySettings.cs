/*
 * Holds the shared numeric tolerances and limits for the geometry code, including the
 * ShortCurveTolerance that ShapeCreator uses as its fallback radius and minimum square side. The
 * fields are public static and not readonly, so a change made anywhere affects every later reader.
 */
namespace AlignmentCreator.Geometry
{
    public static class GeometrySettings
    {
        public static double ShortCurveTolerance = 0.0026;
        public static double ExtremeMinElevation = -999999;
        public static double ExtremeMaxElevation = 999999;
        public static double ElevationTolerance = 0.00001;
        public static double SamePositionTolerance = 0.01;
        public static double MaximumSlopeInDegrees = 75;
        public static double GeometryOffset = 1;
        public static double MaxProfileWidth = 300;
        public static double ExtraPointsTolerance = 0.1;
        public static double DistanceTolerance = 0.0032808398950131233;
        public static int RoundValue = 6;
        public static double EpsilonTolerance = 0.000001;
        public static double PolygonOffset = 0.1;
        public static double MinTriangleArea = 0.000001;

    }
}
