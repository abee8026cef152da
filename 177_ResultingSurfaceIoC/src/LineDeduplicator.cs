/*
 * Keeps only the new lines that have no copy among the existing ones. The existing lines go into a
 * spatial index built by the injected builder. Each new line queries that index with its own
 * bounds, and only the lines found there are compared endpoint by endpoint.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineDeduplicator : ILineMerger
{
    private readonly ISpatialIndexBuilder _indexBuilder;

    public LineDeduplicator(ISpatialIndexBuilder indexBuilder)
    {
        _indexBuilder = indexBuilder;
    }

    public IList<Line> MergeLines(IList<Line> existingLines, IList<Line> newLines)
    {
        // The index is rebuilt on every call, so changes to the existing list between calls are
        // always seen.
        var index = _indexBuilder.BuildIndex(existingLines.Cast<Curve>().ToList(), 0.001);
        return newLines
            .Where(line => IsUnmatched(line, index))
            .ToList();
    }

    private bool IsUnmatched(Line candidate, RTree.RTree<Curve> index) => !HasMatch(candidate, index);

    private bool IsSameCurve(Line candidate, Curve curve) => curve is Line line && IsSameLine(candidate, line);

    private bool HasMatch(Line candidate, RTree.RTree<Curve> index)
    {
        RTree.Rectangle bounds = _indexBuilder.ComputeBounds(candidate, 0.001, false);
        return index.Intersects(bounds)
            .Any(curve => IsSameCurve(candidate, curve));
    }

    private bool IsSameLine(Line first, Line second)
    {
        // Endpoints are matched in order, start to start and end to end. A line drawn the other
        // way round is not taken as a copy and is kept.
        return IsSamePoint(first.GetEndPoint(0), second.GetEndPoint(0))
               && IsSamePoint(first.GetEndPoint(1), second.GetEndPoint(1));
    }

    private bool IsSamePoint(XYZ first, XYZ second)
    {
        return first.DistanceTo(second) < 1e-05;
    }
}
