namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// treats points closer than the tolerance as equal
/// </summary>
internal sealed class PointDistanceComparer : IEqualityComparer<XYZ>
{
    private readonly double _tolerance;

    public PointDistanceComparer(double tolerance = 1e-05)
    {
        _tolerance = tolerance;
    }

    public bool Equals(XYZ x, XYZ y)
    {
        // A null never equals anything, not even another null.
        if (x is null || y is null)
        {
            return false;
        }

        // Points are equal when strictly closer than the tolerance; the default is 1e-05 in the
        // document's internal units.
        return x.DistanceTo(y) < _tolerance;
    }

    public int GetHashCode(XYZ point)
    {
        // Every point hashes to the same value, so hashed collections rely on Equals alone and
        // search linearly.
        return 1;
    }
}
