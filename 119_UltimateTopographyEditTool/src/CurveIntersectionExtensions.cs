using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal static class CurveIntersectionExtensions
{
    public static IList<XYZ> IntersectCurves(this Curve c1, Curve c2)
    {
        return IntersectV1(c1, c2);
    }

    /// <summary>
    /// Only an Overlap result yields points; every other result, including a subset or equal case,
    /// gives an empty list.
    /// </summary>
    private static IList<XYZ> IntersectV1(Curve c1, Curve c2)
    {
        SetComparisonResult result = c1.Intersect(c2, out IntersectionResultArray resultArray);
        if (result.Equals(SetComparisonResult.Overlap) == false)
        {
            return new List<XYZ>();
        }

        return resultArray
               .Cast<IntersectionResult>()
               .Select(r => r.XYZPoint)
               .ToList();
    }

}
