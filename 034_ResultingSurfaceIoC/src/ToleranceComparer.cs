namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.Collections.Generic;

/// <summary>
/// Treats two doubles as equal when their difference is strictly below the tolerance.
/// </summary>
internal sealed class ToleranceComparer : IEqualityComparer<double>
{
    private readonly double _tolerance;

    public ToleranceComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    /// <summary>
    /// With a tolerance of 0.01, 1.000 and 1.005 are equal, but 1.000 and 1.010 are not, because
    /// the limit itself is excluded.
    /// </summary>
    public bool Equals(double x, double y)
    {
        return Math.Abs(x - y) < _tolerance;
    }

    /// <summary>
    /// Rounds to the nearest integer for the hash; for example, 2.4 gives 2 and 2.6 gives 3.
    /// </summary>
    public int GetHashCode(double value)
    {
        return Convert.ToInt32(value);
    }
}
