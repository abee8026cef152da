/*
 * Removes repeated segments, given either as Revit lines or as point pairs, keeping the first of
 * each group whose end points coincide. For each candidate, the spatial indexer supplies its
 * bounds and the R-tree is queried for earlier survivors. The candidate is added only when none of
 * them matches, and the tree's contents are returned.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineDeduplicator
    : IPointPairSimplifier
{
    private readonly ISpatialIndexer _boundsCurrentVersionAdapter;

    public LineDeduplicator(
        ISpatialIndexer boundsCurrentVersionAdapter)
    {
        _boundsCurrentVersionAdapter = boundsCurrentVersionAdapter;
    }

    public IList<Line> RemoveDuplicateLines(IList<Line> curves)
    {
        var rTree =
            new RTree.RTree<Line>();

        foreach (var curve in curves)
        {
            var bounds =
                _boundsCurrentVersionAdapter
                    .CreateBounds(
                        curve,
                        null);

            // Only stored items whose bounds intersect the candidate's are compared, so each check
            // stays local instead of scanning every kept line.
            if (rTree.Intersects(bounds).Any(it => CheckCurvesOverlapping(curve, it)))
            {
                continue;
            }
            rTree.Add(bounds, curve);
        }

        // Querying with the tree's own overall bounds returns every stored item.
        return rTree.Contains(rTree.getBounds());
    }

    /// <summary>
    /// Two lines count as duplicates when each end point of the first lies within 1e-10 of some end
    /// point of the second. A reversed line such as (1,0,0)-(0,0,0), met after (0,0,0)-(1,0,0), is
    /// therefore dropped too.
    /// </summary>
    private bool CheckCurvesOverlapping(Line curve1, Line curve2)
    {
        var usCurve1 = Enumerable.Range(0, 2).Select(curve1.GetEndPoint).ToList();
        var usCurve2 = Enumerable.Range(0, 2).Select(curve2.GetEndPoint).ToList();

        return usCurve1.All(it1 => usCurve2.Any(it2 => CheckPointsEqualityWithPrecision(it1, it2)));
    }

    /// <summary>
    /// Pairs match when their points agree in the same or in the reversed order.
    /// </summary>
    private bool CheckCurvesOverlapping((XYZ point1, XYZ point2) curve1, (XYZ point1, XYZ point2) curve2)
    {
        return CheckPointsEqualityWithPrecision(curve1.point1, curve2.point1) &&
               CheckPointsEqualityWithPrecision(curve1.point2, curve2.point2) ||
               CheckPointsEqualityWithPrecision(curve1.point1, curve2.point2) &&
               CheckPointsEqualityWithPrecision(curve1.point2, curve2.point1);
    }

    private bool CheckPointsEqualityWithPrecision(XYZ firstPoint, XYZ secondPoint)
    {
        return firstPoint.DistanceTo(secondPoint) < 1e-10;
    }

    public IList<(XYZ, XYZ)> Filter(IList<(XYZ, XYZ)> points)
    {
        var rTree =
            new RTree.RTree<(XYZ, XYZ)>();

        foreach (var point in points)
        {
            var bounds =
                _boundsCurrentVersionAdapter
                    .CreateBounds(
                        new List<XYZ>() { point.Item1, point.Item2 });

            if (rTree.Intersects(bounds).Any(it => CheckCurvesOverlapping(point, it)))
            {
                continue;
            }
            rTree.Add(bounds, point);
        }

        return rTree.Contains(rTree.getBounds());
    }
}
