/*
 * Extension helpers for Revit curves built on Curve.Intersect.
 */
using System.Linq;
using Autodesk.Revit.DB;

static partial class CurveIntersections
{
  /// <summary>
  /// Returns the first intersection point only when Intersect reports Overlap and gives at least
  /// one result; any other outcome, such as Disjoint, returns null.
  /// </summary>
  internal static XYZ GetIntersectionPoint(this Curve a, Curve b)
  {
    XYZ result = null;
    IntersectionResultArray results = null;

    SetComparisonResult cmp = a.Intersect(b, out results);
    if (cmp == SetComparisonResult.Overlap)
    {
      if (results != null && results.Size > 0)
      {
        result = results[0].XYZPoint;
      }
    }
    return result;
  }

  internal static bool DoCurvesIntersect(this Curve a, Curve b)
  {
    IntersectionResultArray results = null;
    SetComparisonResult cmp = a.Intersect(b, out results);

    return cmp == SetComparisonResult.Disjoint;
  }



}
