// Stand-in for geometry3Sharp (g3): numeric helpers.
namespace g3
{
    public static class MathUtil
    {
        public static double Clamp(double f, double low, double high) => f < low ? low : f > high ? high : f;

        public const double Deg2Rad = System.Math.PI / 180.0;

        public const double Rad2Deg = 180.0 / System.Math.PI;

        public const double Epsilon = 2.2204460492503131e-016;

        public const double ZeroTolerance = 1e-08;
    }
}
