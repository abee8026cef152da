namespace ExportLandXmlIoC; // the export's own helper: other parts hold global classes of the same name

using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static class CurveIntersectionExtensions
{
    /// <summary>
    /// Gets the Intersection Points of two planar curves.
    /// </summary>
    /// <param name="argBaseCurve">A Planar HOST Curve</param>
    /// <param name="argTopoCrv">A Planar POINT Curve which will be intersected with curve</param>
    /// <returns>A list of <see cref="XYZ"/> which represents the intersection points of two curves.</returns>
    public static IList<XYZ> GetIntersectionPoints(this Curve argBaseCurve, Curve argTopoCrv) 
        => IntersectTwoCurves(argBaseCurve, argTopoCrv);

    /// <summary>
    /// Only an Overlap result yields points; disjoint, subset, superset or equal curves all return
    /// an empty list.
    /// </summary>
    private static IList<XYZ> IntersectTwoCurves(Curve argBaseCurve, Curve argTopoCrv)
    {
        SetComparisonResult intersectionStatus =
            argBaseCurve.Intersect(argTopoCrv, out IntersectionResultArray intersectionResultArray);

        if (!intersectionStatus.Equals(SetComparisonResult.Overlap))
            return new List<XYZ>();

        return intersectionResultArray
            .Cast<IntersectionResult>()
            .Select(i => i.XYZPoint)
            .ToList();
    }
}
