using Autodesk.Revit.DB;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal static class SlabShapeExtensions
{
    /// <summary>
    /// Creases shorter than this return null rather than a zero-length line, which Line.CreateBound
    /// rejects.
    /// </summary>
    private const double MinimumCurveLength = 0.0032808398950131233;

    public static Curve ToBoundaryCurve(this SlabShapeCrease slabShapeCrease)
    {
        var endPoints = slabShapeCrease.EndPoints.Cast<SlabShapeVertex>().Select(t => t.Position).ToList();
        if (endPoints[0].DistanceTo(endPoints[1]) < MinimumCurveLength)
            return null;
        return Line.CreateBound(endPoints[0], endPoints[1]);
    }
}
