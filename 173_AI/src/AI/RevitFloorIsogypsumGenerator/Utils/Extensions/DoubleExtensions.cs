using System;

namespace AI.RevitFloorIsogypsumGenerator.Utils.Extensions
{
    /// <summary>
    /// Comparisons of lengths and elevations within the host's short tolerance.
    /// </summary>
    public static class DoubleExtensions
    {
        private const double Tolerance = 1e-9;

        public static bool IsMoreThan(this double value, double other)
        {
            return value - other > Tolerance;
        }

        public static bool IsLessThan(this double value, double other)
        {
            return other - value > Tolerance;
        }

        public static bool IsAlmostEqualToOrMoreThan(this double value, double other)
        {
            return !value.IsLessThan(other);
        }

        public static bool IsAlmostEqualToOrLessThan(this double value, double other)
        {
            return !value.IsMoreThan(other);
        }
    }
}
