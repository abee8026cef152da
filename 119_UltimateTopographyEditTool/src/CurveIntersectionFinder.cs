/*
 * Finds the points where curves of one set cross curves of a second set. The second set is indexed
 * once in a spatial tree. Each curve of the first set queries that tree with its bounds, and only
 * candidates whose boxes overlap are intersected exactly. Points lying on an end of either curve
 * are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveIntersectionFinder : IIntersectionFinder
{
    private readonly ISpatialIndexer _spatialIndexer;

    public CurveIntersectionFinder(ISpatialIndexer spatialIndexer)
    {
        _spatialIndexer = spatialIndexer;
    }

    public IList<XYZ> FindIntersectionPoints(IList<Curve> curves, IList<Curve> otherCurves)
    {
        // The results of all first-set curves are flattened without removing duplicates, so a
        // point crossed by several first-set curves can appear more than once.
        var tree = _spatialIndexer.BuildCurveTree2(otherCurves, 0.001);
        return curves
            .SelectMany(c => FindIntersections(c, tree))
            .ToList();
    }

    private IEnumerable<XYZ> FindIntersections(Curve curve, RTree.RTree<Curve> tree)
    {
        var bounds = _spatialIndexer.CreateBounds(curve, null);
        return tree.Intersects(bounds)
            .SelectMany(c => FindIntersections(curve, c))
            .ToList();
    }

    private IEnumerable<XYZ> FindIntersections(Curve curve, Curve otherCurve)
    {
        var intersections = CurveIntersectionExtensions.IntersectCurves(curve, otherCurve);
        if (!intersections.Any())
        {
            return new List<XYZ>();
        }
        // GetEndPoint(0) and GetEndPoint(1) give both ends of each curve. An intersection matching
        // any of these four points within IsAlmostEqualTo's tolerance is discarded, so curves that
        // only touch end to end yield nothing.
        var curveEnds = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        var otherCurveEnds = Enumerable.Range(0, 2).Select(otherCurve.GetEndPoint).ToList();
        var endpoints = curveEnds.Concat(otherCurveEnds).ToList();
        return intersections
            .Where(p => !endpoints.Any(e => e.IsAlmostEqualTo(p)))
            .ToList();
    }
}
