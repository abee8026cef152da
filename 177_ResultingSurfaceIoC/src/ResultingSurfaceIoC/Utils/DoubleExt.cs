using System;

namespace ResultingSurfaceIoC.Utils;

/// <summary>
/// Comparing numbers within a tolerance.
/// </summary>
internal static class DoubleExt
{
    public static bool IsEqualTo(this double value, double other, double tolerance) => Math.Abs(value - other) <= tolerance;
}
