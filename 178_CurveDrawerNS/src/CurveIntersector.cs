using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The points where two curves cross (within their bounds; an unbound line is met along its whole
/// length), none when they do not cross or overlap.
/// </summary>
internal static class CurveIntersector
{
    public static IList<XYZ> GetIntersections(Curve first, Curve second)
    {
        if (first is null || second is null) return new List<XYZ>();
        var result = first.Intersect(second, out IntersectionResultArray points);
        if (result != SetComparisonResult.Overlap || points is null) return new List<XYZ>();
        return points.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
    }
}
