using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static partial class CurveExtensions
{
    public static IList<XYZ> IntersectCurves(this Curve p, Curve @as)
    {
        // Revit reports crossing points only when the result is Overlap; any other result yields
        // an empty list, never null.
        SetComparisonResult bn = p.Intersect(@as, out IntersectionResultArray bo);

        if (!bn.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        return bo.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
    }
}
