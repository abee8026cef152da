/*
 * Treats two points as equal when they are closer than the tolerance, e.g. points 0.005 apart
 * match at 0.01; null never matches, and the constant hash of 0 leaves all matching to Equals.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Utils;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.Compareres;

public class XYZComparer : IEqualityComparer<XYZ>
{
    private readonly double _tolerance;

    public XYZComparer(double tolerance)
    {
        _tolerance = tolerance;
    }

    public bool Equals(XYZ x, XYZ y)
    {
        if (x == null || y == null)
        {
            return false;
        }

        return x.DistanceTo(y) < _tolerance;
    }

    public int GetHashCode(XYZ obj)
    {
        return 0;
    }
}
