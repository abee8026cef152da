/*
 * Turns a slab shape crease into a bound line between its first two end point positions.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.Extensions;

internal static class SlabShapeCreaseExtensions
{
    public static Curve? GetCurve(this SlabShapeCrease slabShapeCrease)
    {
        var points = slabShapeCrease.EndPoints
            .Cast<SlabShapeVertex>()
            .Select(s => s.Position)
            .ToList();

        // Ends closer than 0.0001 give null instead of a degenerate line.
        if(points[0].DistanceTo(points[1]) < 0.000_1)
        {
            return null;
        }
        
        return Line.CreateBound(points[0], points[1]);
    }
}
