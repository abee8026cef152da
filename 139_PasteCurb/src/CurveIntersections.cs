/*
 * An extension that lists the points at which two Revit curves meet, read from Curve.Intersect.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static partial class CurveIntersections
{
    public static IList<XYZ> GetIntersectionPoints(this Curve thisCurve, Curve otherCurve)
    {
        return Find(thisCurve, otherCurve);
    }

    private static IList<XYZ> Find(Curve thisCurve, Curve otherCurve)
    {
        var curveIntersectionResult = thisCurve.Intersect(otherCurve, out var intersectionResultArray);
        // Any comparison result other than Overlap, such as Disjoint or Equal, gives an empty list
        // instead of null.
        if (!curveIntersectionResult.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        return intersectionResultArray.Cast<IntersectionResult>().Select(item => item.XYZPoint).ToList();
    }
}
