/*
 * Removes repeated lines or point-pair segments. An item is kept only when no already-kept item
 * with intersecting bounds matches it, so the first of a set of duplicates is the one kept. Both
 * public methods store kept items in an R-tree keyed by the indexer's bounds, so each new item is
 * compared only with nearby candidates. The result is everything the tree holds within its overall
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineDeduplicator : ISegmentSmoother
{
    private readonly IRectangleIndexer indexer;

    public LineDeduplicator(IRectangleIndexer rectangleIndexer)
    {
        indexer = rectangleIndexer;
    }

    public IList<Line> RemoveDuplicateLines(IList<Line> lines)
    {
        var tree = new RTree.RTree<Line>();

        foreach (var line in lines)
        {
            var bounds = indexer.ComputeBounds(line);
            if (tree.Intersects(bounds).Any(matchesLine)) continue;
            tree.Add(bounds, line);

            bool matchesLine(Line other)
            {
                return AreSameLine(line, other);
            }
        }

        return tree.Contains(tree.getBounds());
    }

    /// <summary>
    /// Matches when each endpoint of the first line lies within AreClose of some endpoint of the
    /// second, whichever direction either line runs.
    /// </summary>
    private bool AreSameLine(Line first, Line second)
    {
        var firstEnds = Enumerable.Range(0, 2).Select(((Curve) first).GetEndPoint).ToList();
        var secondEnds = Enumerable.Range(0, 2).Select(((Curve) second).GetEndPoint).ToList();

        return firstEnds.All(hasMatch);

        bool hasMatch(XYZ point)
        {
            return secondEnds.Any(other => AreClose(point, other));
        }
    }

    /// <summary>
    /// Accepts the endpoints in the same or in reversed order, so (a, b) and (b, a) count as one
    /// segment.
    /// </summary>
    private bool AreSameSegment((XYZ, XYZ) first, (XYZ, XYZ) second)
    {
        return (AreClose(first.Item1, second.Item1) && AreClose(first.Item2, second.Item2)) ||
               (AreClose(first.Item1, second.Item2) && AreClose(first.Item2, second.Item1));
    }

    private bool AreClose(XYZ first, XYZ second)
    {
        // The comparison is strictly below 1e-10, so two points exactly 1e-10 apart are treated as
        // different.
        return first.DistanceTo(second) < 0.0000000001;
    }

    public IList<(XYZ, XYZ)> SmoothSegments(IList<(XYZ, XYZ)> segments)
    {
        RTree.RTree<(XYZ, XYZ)> tree = new RTree.RTree<(XYZ, XYZ)>();

        foreach (var segment in segments)
        {
            var bounds = indexer.ComputeBounds(new List<XYZ>{segment.Item1, segment.Item2});
            if (tree.Intersects(bounds).Any(matchesSegment)) continue;
            tree.Add(bounds, segment);


            bool matchesSegment((XYZ, XYZ) other)
            {
                return AreSameSegment(segment, other);
            }
        }

        return tree.Contains(tree.getBounds());
    }
}
