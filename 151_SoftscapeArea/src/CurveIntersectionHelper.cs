/*
 * Wraps Revit's Curve.Intersect to turn the intersection of two curves into points: either a
 * single point or every reported point, with null or an empty list when no point qualifies.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static class CurveIntersectionHelper
{
    /// <summary>
    /// Only an Overlap result counts, and only its first point is returned, so two lines crossing
    /// once give that crossing point, while any other comparison result gives null.
    /// </summary>
    internal static XYZ IntersectionPoint(Curve h, Curve p)
    {
        XYZ result = null;

        if (h.Intersect(p, out IntersectionResultArray intersectionResultArray) == SetComparisonResult.Overlap
            && intersectionResultArray != null
            && intersectionResultArray.Size > 0)
        {
            result = intersectionResultArray[0].XYZPoint;
        }

        return result;
    }

    internal static List<XYZ> IntersectionPoints(Curve h, Curve p)
    {
        var result = new List<XYZ>();

        // Accepts every result except Disjoint, which lets through more cases than
        // IntersectionPoint does; the returned list is never null.
        if (h.Intersect(p, out IntersectionResultArray intersectionResultArray) != SetComparisonResult.Disjoint
            && intersectionResultArray != null
            && intersectionResultArray.Size > 0)
        {
            result = intersectionResultArray.Cast<IntersectionResult>().Select(ir => ir.XYZPoint).ToList();
        }

        return result;
    }
}
