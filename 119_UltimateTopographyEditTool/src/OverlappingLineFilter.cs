/*
 * Removes lines that duplicate one another by their end points. An R-tree of line bounds limits
 * each comparison to nearby lines.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class OverlappingLineFilter : IPointPairSimplifier
{
    private readonly ISpatialIndexer _spatialIndexer;

    public OverlappingLineFilter(ISpatialIndexer spatialIndexer)
    {
        _spatialIndexer = spatialIndexer;
    }

    public IList<Line> RemoveOverlappingLines(IList<Line> lines)
    {
        // Order follows the HashSet, so the returned list need not keep the input order.
        var result = new HashSet<Line>();
        var tree = new RTree<Line>();

        foreach (var line in lines)
        {
            var bounds = _spatialIndexer.CreateBounds(line, null);
            // Collects stored lines whose bounds contain or intersect this line's bounds, then
            // keeps those whose end points match.
            var duplicates = tree.Contains(bounds)
                .Union(tree.Intersects(bounds))
                .ToList()
                .Where(candidate => HaveSameEndPoints(line, candidate))
                .ToList();

            // Every repeated line drops out entirely. The earlier copy is removed and this one is
            // skipped; for A, B and a reversed copy of A, only B is returned. Removed lines stay
            // in the tree, so a third copy of A is dropped as well.
            if (!CollectionHelper.IsNullOrEmpty(duplicates))
            {
                foreach (var duplicate in duplicates)
                {
                    result.Remove(duplicate);
                }

                continue;
            }

            result.Add(line);
            tree.Add(bounds, line);
        }

        return result.ToList();
    }

    private bool HaveSameEndPoints(Line first, Line second)
    {
        var firstPoints = Enumerable.Range(0, 2).Select(index => first.GetEndPoint(index)).ToList();
        var secondPoints = Enumerable.Range(0, 2).Select(index => second.GetEndPoint(index)).ToList();

        // Each end point of the first line must nearly equal some end point of the second, within
        // IsAlmostEqualTo tolerance, so the direction of the lines does not matter.
        return firstPoints.All(point => secondPoints.Any(other => other.IsAlmostEqualTo(point)));
    }
}
