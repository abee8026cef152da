using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class XYZTolerantComparer : IEqualityComparer<XYZ>
{
    private readonly double _tolerance;

    public XYZTolerantComparer(double tolerance = 1e-05)
    {
        _tolerance = tolerance;
    }

    public bool Equals(XYZ first, XYZ second)
    {
        // A null on either side is never equal, even when both are null.
        if (first == null || second == null) return false;
        return first.DistanceTo(second) < _tolerance;
    }

    public int GetHashCode(XYZ point)
    {
        // Near points can hash differently, so one shared hash keeps them all together and only
        // Equals decides.
        return 1;
    }
}
