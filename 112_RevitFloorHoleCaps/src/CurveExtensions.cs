using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// Curve helpers over the Revit curve intersection API.
/// </summary>
internal static partial class CurveExtensions
{
    public static IList<Autodesk.Revit.DB.XYZ> IntersectPoints(this Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.Curve anotherCurve)
    {
        return GetIntersect(curve, anotherCurve);
    }

    /// <summary>
    /// Вывод точек пересечения для кривых
    /// </summary>
    private static IList<XYZ> GetIntersect(Curve curve, Curve anotherCurve)
    {
        var resSet = curve.Intersect(anotherCurve, out IntersectionResultArray intersectionResultArray);
        // Only an Overlap result yields points; disjoint, subset, superset and equal results all
        // give an empty list.
        if (!resSet.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        return intersectionResultArray.Cast<IntersectionResult>()
            .Select(p => p.XYZPoint)
            .ToList();
    }
}
