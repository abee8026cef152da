using System;

namespace ML.Utils.Extensions;

/// <summary>
///     Comparisons of lengths and elevations within a tolerance.
/// </summary>
public static class DoubleExtensions
{
    /// <summary>
    ///     The tolerance of a comparison that names none.
    /// </summary>
    private const double DefaultTolerance = 1e-9;

    public static bool IsAlmostEqualTo(this double value, double other, double tolerance = DefaultTolerance)
    {
        return Math.Abs(value - other) <= tolerance;
    }

    public static bool IsAlmostEqualToOrMoreThan(this double value, double other, double tolerance = DefaultTolerance)
    {
        return value > other || value.IsAlmostEqualTo(other, tolerance);
    }

    public static bool IsAlmostEqualToOrLessThan(this double value, double other, double tolerance = DefaultTolerance)
    {
        return value < other || value.IsAlmostEqualTo(other, tolerance);
    }
}
