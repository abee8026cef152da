/*
 * Builds edge records from the tracker's edges and keeps only those whose midpoint passes an
 * inside test, storing their endpoints in _actionEdges. An Internal edge survives when its
 * midpoint lies in some outer ChainGroup of _oppositeSideEdges. A Constraint edge survives when
 * its midpoint lies in one of these and in none of its holes. Edges of any other kind are always
 * kept. The transformation returned for each record is folded into _transformation, which starts
 * as the identity.
 */
#nullable disable
using System.Collections.Generic;

internal sealed partial class EdgeFilter
{
    private readonly ExtentTracker _dbBase;
    private readonly Transformation _transformation;
    private readonly List<(Point2, Point2)> _actionEdges = new();
    private readonly List<(ChainGroup, ChainGroup[])> _oppositeSideEdges = new();
    private readonly List<Point2> _vertices = new();

    public EdgeFilter(ExtentTracker dbBase, double threshold = 1e-8)
    {
        _dbBase = dbBase;
        _transformation = Transformation.CreateIdentity();
        var edgeRecords = new List<EdgeRecord>();

        for (var i = 0; i < dbBase.GetEdges().Count; i++)
        {
            _transformation = _transformation.Combine(AddEdgeRecord(edgeRecords, i, dbBase.GetEdges()[i], threshold));
        }

        // Walking backwards lets RemoveAt(i) drop a record without shifting the ones still to
        // visit; as a result, kept edges land in _actionEdges in reverse order.
        for (var i = edgeRecords.Count - 1; i >= 0; i--)
        {
            var edgeRecord = edgeRecords[i];
            var (source, target) = edgeRecord;
            var (x, y) = Point2.MidPoint(source, target);
            var discard = false;
            if (edgeRecord.kind == EdgeKind.Internal)
            {
                discard = true;
                foreach (var (edge1, _) in _oppositeSideEdges)
                {
                    if (!edge1.Contains(x, y, 0d)) continue;
                    discard = false;
                    break;
                }
            }
            else if (edgeRecord.kind == EdgeKind.Constraint)
            {
                var isInside = false;
                var isInHole = false;
                foreach (var (edge1, edge2) in _oppositeSideEdges)
                {
                    if (!edge1.Contains(x, y, 0d)) continue;
                    isInside = true;
                    foreach (var hole in edge2)
                    {
                        if (!hole.Contains(x, y, 0d)) continue;
                        isInHole = true;
                        break;
                    }

                    if (isInHole) break;
                }

                // Discards the edge when no outer group holds the midpoint or a hole does; the
                // scan over later groups continues until a hole containing the midpoint is found.
                discard = !isInside | isInHole;
            }

            if (discard)
            {
                edgeRecords.RemoveAt(i);
                continue;
            }

            (Point2, Point2) tuple = new(source, target);
            _actionEdges.Add(tuple);
        }
    }
}
