/*
 * Reduces a set of lines to non-overlapping segments through a fixed chain of stages in
 * SimplifyLines. End points of the input lines and points from the point extractor are merged into
 * one set and indexed in an R-tree, the line splitter cuts each line at those points, and each
 * piece has its ends snapped to the nearest point found by the point query. The snapped lines are
 * offset, ordered longest first, stripped of lines lying on an already kept line, and passed
 * through a final intersection filter. The cancel service is polled between stages, and a cancel
 * returns an empty list.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using RTree;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceLineBuilder : ILineSimplifier
{
    private readonly LineSplitter _lineSplitter;
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private readonly LinePointExtractor _pointExtractor;
    private readonly ISpatialPointQuery _pointQuery;
    private readonly ILineOffsetter _lineOffsetter;
    private readonly IReleasable _userCancelService;
    private Document doc;

    public SurfaceLineBuilder(LineSplitter lineSplitter, ISpatialIndexBuilder spatialIndexBuilder, LinePointExtractor pointExtractor, ISpatialPointQuery pointQuery, ILineOffsetter lineOffsetter, IReleasable userCancelService)
    {
        _lineSplitter = lineSplitter;
        _spatialIndexBuilder = spatialIndexBuilder;
        _pointExtractor = pointExtractor;
        _pointQuery = pointQuery;
        _lineOffsetter = lineOffsetter;
        _userCancelService = userCancelService;
    }

    public IList<IRevitLine> SimplifyLines(Document document ,IList<IRevitLine> collection, double elevation)
    {
        setDocument(document);
        IList<IRevitLine> lines;

        IList<EnvPoint> extremities = getExtremities(collection);
        IList<EnvPoint> pointsFar = extractPoints(collection);
        if (IsUserCanceled())
            return new List<IRevitLine>();
        // Duplicates are removed by EnvPoint equality; input end points come before extracted
        // points.
        IList<EnvPoint> points = DissolvePoints(extremities, pointsFar);
        // The index uses a small 0.001 margin around each point.
        RTree<EnvPoint> extremityTree = createExtremityTreeFor(points);
        lines = findBoundaryLinesFrom(collection, extremityTree, elevation);
        if (IsUserCanceled())
            return new List<IRevitLine>();
        IList<EnvPoint> extremitiesForLines = getExtremities(lines);
        // Pieces whose ends cannot both be snapped, or snap too close together, are dropped here.
        IList<IRevitLine> connectedLines = getConnectedLines(lines, extremitiesForLines, elevation);
        if (IsUserCanceled())
            return new List<IRevitLine>();
        IList<IRevitLine> lifted = liftLinesToProperDistance(connectedLines, elevation);
        // The longest-first order is what lets removeOverlappingLines keep a long line and reject
        // shorter ones on it.
        IList<IRevitLine> lineset = getBoundaryLines(lifted);
        if (IsUserCanceled())
            return new List<IRevitLine>();
        IList<IRevitLine> extendedLines = removeOverlappingLines(lineset);
        if (IsUserCanceled())
            return new List<IRevitLine>();
        // This final pass uses elevation as the distance tolerance for lines lying on each other.
        return findBoundaryLinesFrom(extendedLines, elevation);

    }
    bool IsUserCanceled()
    {
        return _userCancelService.IsReleased();
    }
    /// <summary>
    /// Keeps each line in input order unless an earlier kept line marked it; for each kept line,
    /// R-tree candidates that cross it without sharing an end point object, and whose two ends both
    /// lie within elevation of it, are marked and skipped when reached later.
    /// </summary>
    IList<IRevitLine> findBoundaryLinesFrom(IList<IRevitLine> lines, double elevation)
    {
        RTree<IRevitLine> originalTree = _spatialIndexBuilder.BuildIndex(lines, elevation);
        HashSet<IRevitLine> foundLines = new HashSet<IRevitLine>();
        List<IRevitLine> multipleIntersectionlessThan4 = new List<IRevitLine>();
        foreach (IRevitLine line in lines)
        {
            if (foundLines.Contains(line))
                continue;
            Rectangle envelope = _spatialIndexBuilder.ComputeBounds(line, elevation, false);
            IEnumerable<IRevitLine> lineEnvelopeIntersection = originalTree.Intersects(envelope);
            // The line itself is excluded here, because it shares its own end point objects and so
            // counts as connected.
            IEnumerable<IRevitLine> intersectingLines = lineEnvelopeIntersection
                .Where(candidate => IsIntersectionWith(line, candidate));
            List<IRevitLine> readyToUseLines = intersectingLines
                .Where(candidate => !foundLines.Contains(candidate))
                .Where(candidate => IsLyingOn(line, candidate, elevation))
                .ToList();

            // The current line is kept no matter how many candidates it marks.
            multipleIntersectionlessThan4.Add(line);
            foreach (IRevitLine readlyToUseLine in readyToUseLines)
            {
                foundLines.Add(readlyToUseLine);
            }
        }
        return multipleIntersectionlessThan4;
    }
    bool IsLyingOn(IRevitLine line, IRevitLine other, double tolerance)
    {
        // Both ends of other must lie within tolerance of line; a piece lying on line has distance
        // 0 at both ends.
        return Enumerable.Range(0, 2)
            .Select(other.GetEndPoint)
            .All(point => line.Distance(point) <= tolerance);
    }
    IList<IRevitLine> removeOverlappingLines(IList<IRevitLine> lines)
    {
        RTree<IRevitLine> tree = new RTree<IRevitLine>();
        // Since input comes longest first, (0,0)-(10,0) is kept and a later (2,0)-(5,0) has both
        // ends at distance 0 from it, so it is not added.
        foreach (IRevitLine candidate in lines)
        {
            Rectangle envelope = _spatialIndexBuilder.ComputeBounds(candidate, 0.001, false);
            List<IRevitLine> coveringLines = tree.Intersects(envelope)
                .Where(existing => IsLyingOn(existing, candidate, 0.001))
                .ToList();
            if (!CollectionChecks.HasAny(coveringLines))
                tree.Add(envelope, candidate);
        }
        // Returns every stored line by querying the tree with its own total bounds; the order
        // follows the tree, not the input.
        return tree.Contains(tree.getBounds()).ToList();
    }
    bool IsIntersectionWith(IRevitLine source, IRevitLine target)
    {
        // Lines that share an end point object meet at that end, which is not counted as an
        // intersection.
        if (IsConnected(source, target))
            return false;
        return source.Intersect(target) != null;
    }
    bool IsConnected(IRevitLine source, IRevitLine target)
    {
        // ReferenceEquals matches only identical instances; points equal by value but separately
        // created do not connect lines.
        return ReferenceEquals(source.StartPoint, target.StartPoint)
            || ReferenceEquals(source.EndPoint, target.EndPoint)
            || ReferenceEquals(source.StartPoint, target.EndPoint)
            || ReferenceEquals(source.EndPoint, target.StartPoint);
    }
    IList<IRevitLine> liftLinesToProperDistance(IList<IRevitLine> lines, double elevation)
    {
        return _lineOffsetter.OffsetLines(lines, elevation);
    }
    IList<IRevitLine> getBoundaryLines(IList<IRevitLine> lines)
    {
        return lines
            .OrderByDescending(x => x.Length)
            .ToList();
    }
    IList<IRevitLine> getConnectedLines(IList<IRevitLine> lines, IList<EnvPoint> extremities, double z)
    {
        // The returned points are discarded; the FindNearestPoint calls in LiftLineTo run on the
        // same query object.
        _pointQuery.FindPointsWithin(extremities, z, false);

        return lines
            .Select(line => LiftLineTo(line, z))
            .Where(line => line != null)
            .ToList();
    }
    IRevitLine LiftLineTo(IRevitLine line, double elevation)
    {
        // Each end (index 0 and 1) is snapped to its nearest point, and ends with no nearby point
        // are removed.
        List<EnvPoint> extremities = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .Select(point => _pointQuery.FindNearestPoint(point, elevation))
            .Where(point => point != null)
            .ToList();
        // With fewer than two snapped ends the line is dropped; the caller filters out the null.
        if (extremities.Count != 2)
            return null;
        // Both ends snapping to the same point give distance 0, so such a line is dropped.
        if ((extremities[0].DistanceTo(extremities[1])) < GlobalTolerance.MinLineLength)
            return null;
        // The result is an EnvLine, not a RevitLineWrapper.
        return new EnvLine(extremities[0], extremities[1]);
    }
    IList<EnvPoint> DissolvePoints(IList<EnvPoint> pointsClose, IList<EnvPoint> pointsFar)
    {
        return pointsClose.Concat(pointsFar).ToHashSet().ToList();
    }
    IList<EnvPoint> extractPoints(IList<IRevitLine> lines)
    {
        return _pointExtractor.GetExtremities(lines);
    }
    RTree<EnvPoint> createExtremityTreeFor(IList<EnvPoint> extremities)
    {
        return _spatialIndexBuilder.BuildIndex(extremities, 0.001);
    }
    IList<IRevitLine> findBoundaryLinesFrom(IList<IRevitLine> lines, RTree<EnvPoint> extremityTree, double z)
    {
        // Each line may split into several pieces, which are flattened into one list.
        return lines.SelectMany(x => findBoundaryLinesFrom(x, extremityTree, z)).ToList();
    }
    IEnumerable<IRevitLine> findBoundaryLinesFrom(IRevitLine candidate, RTree<EnvPoint> extremityTree, double z)
    {
        return _lineSplitter.SplitLine(candidate, extremityTree, z);
    }
    IList<EnvPoint> getExtremities(IList<IRevitLine> boundaryLines)
    {
        return boundaryLines.SelectMany(x => getExtremities(x)).ToList();
    }
    IEnumerable<EnvPoint> getExtremities(IRevitLine x)
    {
        // Index 0 gives the start point and index 1 the end point.
        return Enumerable.Range(0, 2).Select(x.GetEndPoint).ToList();
    }
    void setDocument(Document item)
    {
        doc = item;
    }
}
