/*
 * Converts Revit's Curve.Intersect result into a list of intersection points for another curve.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static class IntersectionExtensions
{
  public static IList<XYZ> ToIntersectionPoints(this Curve curve, Curve other)
  {
    return FindIntersectionPoints(curve, other);
  }

  private static IList<XYZ> FindIntersectionPoints(Curve curve, Curve other)
  {
    SetComparisonResult result = curve.Intersect(other, out IntersectionResultArray intersections);
    // Only Overlap counts as crossing; Disjoint, Equal, Subset and Superset results all give an
    // empty list.
    if (!result.Equals(SetComparisonResult.Overlap)) return new List<XYZ>();

    return intersections.Cast<IntersectionResult>()
                        .Select(r => r.XYZPoint)
                        .ToList();
  }
}
