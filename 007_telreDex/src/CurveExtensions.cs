/*
 * Thin helpers over Revit curves; IntersectCurves supplies the crossing points that the perimeter
 * test counts.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static partial class CurveExtensions
{
    public static XYZ NewXYZ(double x, double y, double z) => mFun.NewXYZ(x, y, z);

    public static iCurve NiC(this Curve c) => mFun.NiC(c);

    public static IList<XYZ> IntersectCurves(this Curve p, Curve @as)
    {
        SetComparisonResult bn = p.Intersect(@as, out IntersectionResultArray bo);

        // Any result other than Overlap, such as Disjoint, yields an empty list, so the caller
        // counts zero crossings for that curve.
        if (!bn.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        return bo.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
    }
}
