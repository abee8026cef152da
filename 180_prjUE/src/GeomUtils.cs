using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// Curve intersections of the wall layout, in the two forms of the host's API: the older one
    /// that fills an IntersectionResultArray (host versions before 2027) and the newer one that
    /// returns a CurveIntersectResult.
    /// </summary>
    public static class GeomUtils
    {
        /// <summary>The parameters on c1 where the two curves meet (older API).</summary>
        public static List<double> GetCurvesFirstParametersOld(Curve c1, Curve c2)
        {
            c1.Intersect(c2, out IntersectionResultArray results);
            return results.Cast<IntersectionResult>().Select(r => r.UVPoint.U).ToList();
        }

        /// <summary>The parameters on c1 where the two curves meet (newer API).</summary>
        public static List<double> GetCurvesFirstParametersNew(Curve c1, Curve c2)
        {
            return c1.Intersect(c2, CurveIntersectResultOption.Detailed).GetOverlaps().Select(p => c1.Project(p.Point).Parameter).ToList();
        }

        /// <summary>The points where the two curves meet (older API).</summary>
        public static List<XYZ> GetCurvesPointsOld(Curve c1, Curve c2)
        {
            c1.Intersect(c2, out IntersectionResultArray results);
            return results.Cast<IntersectionResult>().Select(r => r.XYZPoint).ToList();
        }

        /// <summary>The points where the two curves meet (newer API).</summary>
        public static List<XYZ> GetCurvesPointsNew(Curve c1, Curve c2)
        {
            return c1.Intersect(c2, CurveIntersectResultOption.Detailed).GetOverlaps().Select(p => p.Point).ToList();
        }

        /// <summary>
        /// True when the curves meet, or when the caller found their ends matching in either
        /// direction (older API).
        /// </summary>
        public static bool IsCurvesNotDisjoinedOld(Curve c1, Curve c2, bool endPointsMatch, bool endPointsMatchReversed)
        {
            return endPointsMatch || endPointsMatchReversed || c1.Intersect(c2) != SetComparisonResult.Disjoint;
        }

        /// <summary>The same test through the newer API.</summary>
        public static bool IsCurvesNotDisjoinedNew(Curve c1, Curve c2, bool endPointsMatch, bool endPointsMatchReversed)
        {
            return endPointsMatch || endPointsMatchReversed || c1.Intersect(c2, CurveIntersectResultOption.Simple).Result != SetComparisonResult.Disjoint;
        }

        /// <summary>True when the curves overlap or are equal (older API).</summary>
        public static bool IsCurvesOverlappedOrEqualOld(Curve c1, Curve c2)
        {
            var result = c1.Intersect(c2);
            return result == SetComparisonResult.Overlap || result == SetComparisonResult.Equal;
        }

        /// <summary>True when the curves overlap or are equal (newer API).</summary>
        public static bool IsCurvesOverlappedOrEqualNew(Curve c1, Curve c2)
        {
            var result = c1.Intersect(c2, CurveIntersectResultOption.Simple).Result;
            return result == SetComparisonResult.Overlap || result == SetComparisonResult.Equal;
        }
    }
}
