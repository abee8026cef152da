/*
 * Splits lines into segments at given points or where they cross neighbouring lines. Candidate
 * points come from a list, from an RTree of points queried with the line's padded bounds, or from
 * intersections with lines found through an RTree of lines built with 0.001 padding. Each path
 * goes through SelectSplitPoints, and SplitByPoints then builds the pieces. The point query holds
 * an index that every SplitLine call clears in a finally block, so it is cleared even when
 * splitting throws.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Нарезка линий относительно точек и пересечений с другими линиями
/// </summary>
internal sealed class LineSplitter3 : LineSplitter
{
    private readonly ISpatialIndexBuilder _indexBuilder;
    private readonly ISpatialPointQuery _pointQuery;

    public LineSplitter3(ISpatialIndexBuilder indexBuilder, ISpatialPointQuery pointQuery)
    {
        _indexBuilder = indexBuilder;
        _pointQuery = pointQuery;
    }

    /// <summary>
    /// Нарезка линии относительно точек.
    /// </summary>
    public IList<IRevitLine> SplitLine(
        IRevitLine line,
        IList<EnvPoint> points,
        double tolerance = 1E-05,
        double nearZeroTolerance = 1E-10)
    {
        try
        {
            var splitPoints = SelectSplitPoints(line, points, tolerance, nearZeroTolerance);

            // With no split points the original line instance is returned, not a copy; the tree
            // overload skips this check and always returns new EnvLine segments.
            if (!splitPoints.Any())
            {
                return new List<IRevitLine>() { line };
            }

            return SplitByPoints(line, splitPoints);
        }
        finally
        {
            _pointQuery.ClearIndex();
        }
    }

    /// <summary>
    /// Обертка для нарезки линии ребра по точкам из дерева
    /// </summary>
    public IList<IRevitLine> SplitLine(IRevitLine line, RTree<EnvPoint> pointTree, double tolerance)
    {
        try
        {
            var rectangle = _indexBuilder.ComputeBounds(line, tolerance, false);

            // Only points whose boxes meet the line's tolerance-padded bounds become candidates;
            // SelectSplitPoints still filters them against the line's own rectangle.
            var candidates = pointTree.Intersects(rectangle).ToList();

            var splitPoints = SelectSplitPoints(line, candidates, tolerance, 1E-10);

            return SplitByPoints(line, splitPoints);
        }
        finally
        {
            _pointQuery.ClearIndex();
        }
    }

    public IList<EnvLine> SplitLines(IList<EnvLine> lines)
    {
        var index = BuildLineIndex(lines);

        return SplitLines(index, lines);
    }

    public IList<EnvLine> SplitLines(RTree<IRevitLine> index, IList<EnvLine> lines)
    {
        // Each line is split against neighbours found in the index, so the index should hold these
        // same lines; the pieces of all lines are flattened into one list.
        return lines.SelectMany(line => SplitByNeighbours(line, index)).ToList();
    }

    public IList<EnvPoint> FindIntersectionPoints(IList<EnvLine> lines)
    {
        var index = BuildLineIndex(lines);

        return lines.SelectMany(line => FindIntersectionPoints(index, line)).ToList();
    }

    private IList<EnvPoint> FindIntersectionPoints(RTree<IRevitLine> index, EnvLine line)
    {
        var rectangle = _indexBuilder.ComputeBounds(line, 0.001, false);
        var found = index.Intersects(rectangle);
        return IntersectionPoints(line, found.OfType<EnvLine>().ToList());
    }

    private IEnumerable<EnvLine> SplitByNeighbours(EnvLine line, RTree<IRevitLine> index)
    {
        var neighbours = FindNeighbours(line, index);
        var points = IntersectionPoints(line, neighbours);
        return SplitLine(line, points, 1E-05, 1E-10).Cast<EnvLine>().ToList();
    }

    private IList<EnvPoint> IntersectionPoints(EnvLine line, IList<EnvLine> others) => others
        .Select(other => line.Intersect(other))
        .Where(point => point != null).ToList();

    private IList<EnvLine> FindNeighbours(EnvLine line, RTree<IRevitLine> index) => index
        .Intersects(_indexBuilder.ComputeBounds(line, 0.001, false))
        .Where(candidate => !ReferenceEquals(candidate, line))
        .Cast<EnvLine>()
        .ToList();

    private RTree<IRevitLine> BuildLineIndex(IList<EnvLine> lines)
    {
        return _indexBuilder.BuildIndex(lines.Cast<IRevitLine>().ToList(), 0.001);
    }

    private IList<EnvPoint> SelectSplitPoints(IRevitLine line, IList<EnvPoint> points, double tolerance, double nearZeroTolerance)
    {
        // Points outside the line's rectangle are dropped and the rest are projected onto the
        // line. Projections closer than MinLineLength to either end are discarded, since they
        // would leave a too-short end piece. The remainder is sorted by distance from the start so
        // SplitByPoints can walk them in order.
        var ordered = points
            .Where(point => LineHelper.IsPointInTheRectangle(point, line.GetRectangle(tolerance, nearZeroTolerance)))
            .Select(point => line.Project(point).Point)
            .Where(point => point != null)
            .Where(point => point.DistanceTo(line.StartPoint) >= GlobalTolerance.MinLineLength
                            && point.DistanceTo(line.EndPoint) >= GlobalTolerance.MinLineLength)
            .OrderBy(point => point.DistanceTo(line.StartPoint))
            .ToList();

        // The sorted points then pass through the point query with nearZeroTolerance; SplitLine
        // clears that query's index afterwards.
        return _pointQuery.FindPointsWithin(ordered, nearZeroTolerance, false);
    }

    private IList<IRevitLine> SplitByPoints(IRevitLine line, IList<EnvPoint> points)
    {
        var result = new List<IRevitLine>();

        // For n points the loop makes n+1 pieces: with points p0 and p1 it yields start→p0, p0→p1
        // and p1→end. Pieces shorter than MinLineLength, such as between two nearly equal points,
        // are skipped, so fewer may come back. With no points it returns one new segment from
        // start to end.
        for (var i = 0; i < points.Count + 1; i++)
        {
            var start = i == 0 ? line.StartPoint : points[i - 1];

            var end = i == points.Count ? line.EndPoint : points[i];

            var length = start.DistanceTo(end);

            if (length < GlobalTolerance.MinLineLength)
            {
                continue;
            }

            var segment = new EnvLine(start, end);

            result.Add(segment);
        }

        return result;
    }
}
