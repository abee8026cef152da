/*
 * Treats two doubles as equal when they differ by less than the tolerance supplied to the
 * constructor.
 */
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Common;

public class DoubleComparer : IEqualityComparer<double>
{
    private readonly double _tolerance;

    public DoubleComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    public bool Equals(double x, double y)
    {
        return System.Math.Abs(x - y) < _tolerance;
    }

    /// <summary>
    /// A constant hash puts every value in one bucket, so hashing collections fall back to the
    /// tolerance test.
    /// </summary>
    public int GetHashCode(double obj)
    {
        return 0;
    }
}
