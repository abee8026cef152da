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
    /// Returns the same hash for every value, since values within tolerance may lie on either side of any boundary.
    /// </summary>
    public int GetHashCode(double value)
    {
        return 0;
    }
}
