using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Picks three spread-out surface points to frame the surface: a first point, the one farthest from
/// it, and a third point chosen away from their line.
/// </summary>
internal sealed class TriangleBuilder
    : ISurfaceDataFactory
{
    public TriangleBuilder()
    {
    }

    public ThreePointFrame CreateSurfaceData(TopographySurface topographySurface)
    {
        var points = GetElements(topographySurface);

        // With no surface points this is null, and the calls below that use it will fail.
        var firstPoint = points.FirstOrDefault();

        var secondPoint = GetWithMaxDistance(firstPoint, points);

        // Removes the first two points so the third can never repeat either of them.
        var thirdPoint = GetThirdPoint(firstPoint, secondPoint, points.Except(new List<IndexedPoint>() { firstPoint, secondPoint }).ToList());

        var result =
            new ThreePointFrame(firstPoint, secondPoint, thirdPoint);

        return result;
    }

    private IndexedPoint GetWithMaxDistance(IndexedPoint point, IList<IndexedPoint> points)
    {
        // Keeps the first point whose flat distance equals the maximum exactly. Exact equality
        // depends on both values being computed the same way.
        return points.FirstOrDefault(it => it.GetFlatPosition().DistanceTo(point.GetFlatPosition()) == GeometrySketch.GetMaxDistance(point, points));
    }

    private IndexedPoint GetThirdPoint(IndexedPoint firstPoint, IndexedPoint secondPoint,
        IList<IndexedPoint> points)
    {
        var direction = (secondPoint.GetFlatPosition() - firstPoint.GetFlatPosition()).Normalize();
        // Drops points with a zero cross product of their flat offset from the first point and the
        // direction, then takes the smallest of each point's larger distance to the two chosen points.
        return points
            .Where(it => (it.GetFlatPosition() - firstPoint.GetFlatPosition()).CrossProduct(direction).GetLength() != 0.0)
            .OrderBy(it => GeometrySketch.GetMaxDistance(it, new List<IndexedPoint>() { firstPoint, secondPoint }))
            .FirstOrDefault();
    }

    private IList<IndexedPoint> GetElements(TopographySurface topographySurface)
    {
        // Index i is the point's position in GetPoints, so points are numbered from 0.
        return topographySurface.GetPoints().Select((it, i) => new IndexedPoint(i, it)).ToList();
    }
}
