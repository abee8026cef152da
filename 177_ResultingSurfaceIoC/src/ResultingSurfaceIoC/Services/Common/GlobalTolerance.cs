/*
 * Static settings shared across the process. Tolerance, both minimum line lengths and Flag can be
 * set and hold 0 or false until assigned. LineMergeTolerance and EpsilonE6 are fixed constants.
 */
namespace ResultingSurfaceIoC.Services.Common
{
    public static class GlobalTolerance
    {
        private static double _tolerance;
        private static double _minLineLength;
        private static double _revitMinLineLength;
        private static bool flag = false;

        public static double Value { get => _tolerance; set => _tolerance = value; }
        public static double MinLineLength { get => _minLineLength; set => _minLineLength = value; }
        public static double LineMergeTolerance => 0.02;
        public static double EpsilonE6 => 1e-6;
        public static double RevitMinLineLength { get => _revitMinLineLength; set => _revitMinLineLength = value; }
        public static bool Flag { get => flag; set => flag = value; }
    }
}
