/*
 * Finds where the tangent lines at a curve's two ends cross. It returns null when they do not
 * meet, when the crossing lies behind the start, or when it lies beyond the end.
 */
namespace ExportLandXmlIoC; // the export's own helper: other parts hold global classes of the same name

using System.Linq;
using Autodesk.Revit.DB;

class CurveIntersectionFinder
{
    public XYZ FindCurveIntersection(Curve curve)
    {
        var startTangent = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX;
        var endTangent = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX;
        var startPoint = curve.GetEndPoint(0);
        var endPoint = curve.GetEndPoint(1);

        var startLine = Line.CreateUnbound(startPoint, startTangent);
        var endLine = Line.CreateUnbound(endPoint, endTangent);
        // Only the first point found is used, and an empty result gives null.
        var intersection = CurveIntersectionExtensions.GetIntersectionPoints(startLine, endLine).FirstOrDefault();
        if (intersection == null)
        {
            return null;
        }

        // Example: a quarter arc from (1,0) to (0,1) about the origin has tangents (0,1) and
        // (-1,0). They meet at (1,1); (0,1)·(0,1)=1 passes here, and (1,0)·(-1,0)=-1 passes below.
        if (startTangent.DotProduct(intersection - startPoint) < 0d)
        {
            return null;
        }

        // The crossing must lie behind the end point along the end tangent, so that it sits
        // between the two ends' directions.
        if (endTangent.DotProduct(intersection - endPoint) > 0d)
        {
            return null;
        }

        return intersection;
    }
}
