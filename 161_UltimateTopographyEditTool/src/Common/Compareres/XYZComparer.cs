using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.Compareres;
/// <summary>
/// Two points are equal when they are closer than the tolerance, so this relation is not
/// transitive.
/// </summary>
public class XYZComparer : IEqualityComparer<XYZ>
{

    private readonly double _tolerance;
    public XYZComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    public bool Equals(XYZ x, XYZ y)
    {
        // A null point never equals anything, not even another null.
        if (x == null || y == null) return false;

        return x.DistanceTo(y) < _tolerance;
    }

    public int GetHashCode(XYZ obj)
    {
        // All points share one hash code, since tolerance-based equality cannot be split into
        // coordinate cells without separating equal points.
        return 0;
    }
}
