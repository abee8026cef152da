using System.Collections.Generic;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class PointComparer : IEqualityComparer<EnvPoint>
{
    private readonly double _tolerance;

    public PointComparer(double tolerance = 1e-05)
    {
        _tolerance = tolerance;
    }

    /// <summary>
    /// A null argument never equals anything, not even another null.
    /// </summary>
    public bool Equals(EnvPoint first, EnvPoint second)
    {
        if (first == null || second == null)
        {
            return false;
        }

        return first.DistanceTo(second) < _tolerance;
    }

    /// <summary>
    /// Every point hashes to 1, because tolerance equality cannot keep equal points in matching
    /// hash buckets. All points land in one bucket, so hashed lookups decay to linear comparisons.
    /// </summary>
    public int GetHashCode(EnvPoint point)
    {
        return 1;
    }
}
