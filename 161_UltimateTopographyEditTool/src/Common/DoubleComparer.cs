using System.Collections.Generic;

namespace UltimateTopographyEditTool.Common;

public class DoubleComparer : IEqualityComparer<double>
{
    private readonly double _tolerance;

    public DoubleComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    /// <summary>
    /// Elevations closer than the tool's microscopic length are the same.
    /// </summary>
    public DoubleComparer() : this(Values.Tolerance.MicroscopicLength)
    {
    }

    /// <summary>
    /// Not transitive: with tolerance 1, 0≈0.6 and 0.6≈1.2 but 0 and 1.2 differ.
    /// </summary>
    public bool Equals(double x, double y) =>
        System.Math.Abs(x - y) < _tolerance;

    /// <summary>
    /// Constant hash puts every value in one bucket so values within tolerance can match in hash
    /// collections; lookups become linear.
    /// </summary>
    public int GetHashCode(double obj) =>
        1;
}
