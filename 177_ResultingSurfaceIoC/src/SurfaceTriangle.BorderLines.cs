/*
 * Rebuilds a triangulated surface so that its edges follow a set of border lines. Border endpoints
 * are snapped to nearby mesh vertices and the borders are handled longest first. For each border,
 * the edges that cross it are flipped with their neighbours until an edge lies on the border; if
 * that throws and accurate mode is off, the crossing points are inserted as vertices instead. The
 * spatial index triangleIndex2, the edge-to-triangle map lineToTriangles, removedSegments and
 * finIntersectionLines are shared across these steps. The remaining helpers turn flipped triangles
 * into typed, hosted ITriangle objects and split this triangle at a point projected onto its
 * nearest border.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.ExceptionsNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ITriangle
{
    /// <summary>
    /// Snaps both endpoints of each border and keeps the border only when both snaps succeed and
    /// the snapped ends are at least MinLineLength apart; the result is sorted longest first.
    /// </summary>
    private IList<IRevitLine> BuildSortedBorderLines(IList<IRevitLine> borders)
    {
        var neighboringPoints = triangleIndex2.Contains(triangleIndex2.getBounds())
            .ToList()
            .SelectMany(t => t.GetVertices())
            .ToList();

        pointMerger.FindPointsWithin(neighboringPoints, GlobalTolerance.MinLineLength, false);

        List<IRevitLine> bordersAdjusted = new List<IRevitLine>();
        foreach (var line in borders)
        {
            // Endpoints 0 and 1 go through SnapPoint, and a null result drops that endpoint, so a
            // border with an unsnappable end fails the count check below.
            var points = Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .Select(SnapPoint).Where(x => x != null)
                .ToList();
            if (points.Count != 2) continue;
            if (points[0].DistanceTo(points[1]) < GlobalTolerance.MinLineLength) continue;
            bordersAdjusted.Add(new EnvLine(points[0], points[1]));
        }
        return bordersAdjusted
            .OrderByDescending(l => l.Length)
            .ToList();
    }

    /// <summary>
    /// Replaces the line with one between the mesh vertices nearest each endpoint, looking only at
    /// triangles inside the line's bounds grown by offset; returns null if either end has no vertex
    /// closer than offset.
    /// </summary>
    private IRevitLine FindIntersectingLine(IRevitLine line, double offset)
    {
        var expandedBoundingBox = boundsCalculator.ComputeBounds(line, offset, false);
        var potentialIntersectedLinesToBorder = triangleIndex2.Intersects(expandedBoundingBox);
        var points = potentialIntersectedLinesToBorder.SelectMany(t => t.GetVertices()).ToList();
        // For each endpoint, keeps the single closest vertex strictly within offset. With offset
        // 0.5, vertices at 0.2 and 0.4 give the one at 0.2, and a vertex at exactly 0.5 is
        // ignored.
        var lineSectionCandidates = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .Select(p => points
                .Select(q => (Point: q, Distance: q.DistanceTo(p)))
                .Where(pair => pair.Distance < offset)
                .OrderBy(pair => pair.Distance)
                .Select(pair => pair.Point)
                .FirstOrDefault())
            .Where(x => x != null)
            .ToList();
        if (lineSectionCandidates.Count != 2) return null;
        // Both ends snapping to the same or almost the same vertex would give a degenerate line.
        if(lineSectionCandidates[0].DistanceTo(lineSectionCandidates[1])< GlobalTolerance.MinLineLength) return null;
        return new EnvLine(lineSectionCandidates[0], lineSectionCandidates[1]);
    }

    /// <summary>
    /// Sorts the borders longest first so long borders are fitted into the mesh before shorter
    /// ones.
    /// </summary>
    private void ProcessBorderLines(IList<IRevitLine> borders, double overlapSpacing)
    {
        var borderQueue = borders
            .OrderByDescending(l => l.Length)
            .ToList();
        for (int i = 0; i < borderQueue.Count; i++)
        {
            var border = borderQueue[i];

            var sectionLinesCandidate = FindIntersectingLine(border, overlapSpacing);
            if (sectionLinesCandidate != null)
            {
                // The snapped line is recorded before subdivision, so it is kept whether flipping
                // or splitting is used.
                finIntersectionLines.Add(sectionLinesCandidate);
                TrySubdivideLine(sectionLinesCandidate, i, overlapSpacing);
            }
        }
    }

    private void TrySubdivideLine(IRevitLine line, int index, double overlapSpacing)
    {
        // removedSegments is reset here, so it only collects triangles produced while fitting this
        // one border.
        removedSegments = new List<SurfaceTriangle2>();
        try
        {
            ConnectLines(line, overlapSpacing);
        }
        catch (ResultingException)
        {
            // In accurate mode a failed flip is passed on to the caller rather than replaced by
            // vertex insertion.
            if (IsAccurateMode())
                throw;
            SubdivideLine(line, overlapSpacing);
        }
    }

    /// <summary>
    /// Inserts split points in order of distance from the line's start point, as CollectSplitPoints
    /// returns them.
    /// </summary>
    private void SubdivideLine(IRevitLine line, double overlapSpacing)
    {
        var points = CollectSplitPoints(line, overlapSpacing);
        foreach (var point in points)
        {
            InsertPoint(point, overlapSpacing);
        }
    }

    private IList<EnvPoint> CollectSplitPoints(IRevitLine line, double overlapSpacing)
    {
        var expandedBoundingBox = boundsCalculator.ComputeBounds(line, overlapSpacing, false);
        // Takes each distinct edge of the nearby triangles that meets the line, and keeps the
        // meeting point only when it lies more than overlapSpacing from both ends of that edge and
        // from both ends of the line.
        var points = triangleIndex2.Intersects(expandedBoundingBox)
            .ToList()
            .SelectMany(t => t.GetBoundaryLines())
            .ToHashSet()
            .ToList()
            .Select(l => (Line: l, Point: l.Intersect(line)))
            .Where(pair => pair.Point != null)
            .Where(pair => AreEndpointsNear(pair.Line, pair.Point, overlapSpacing))
            .Where(pair => AreEndpointsNear(line, pair.Point, overlapSpacing))
            .OrderBy(pair => pair.Point.DistanceTo(line.StartPoint))
            .Select(pair => pair.Point)
            .ToList();
        return points;
    }

    /// <summary>
    /// Returns true only when both endpoints are farther than overlapSpacing from the point, so
    /// true means the point is away from the line's ends.
    /// </summary>
    private bool AreEndpointsNear(IRevitLine line, EnvPoint point, double overlapSpacing)
    {
        return Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .All(p => p.DistanceTo(point) > overlapSpacing);
    }

    /// <summary>
    /// Flips crossing edges until none is re-queued. A non-null result from FindIntersectionLine is
    /// queued again, and each such re-queue counts towards the limit, so edges that keep returning
    /// themselves cannot loop forever.
    /// </summary>
    private void ConnectLines(IRevitLine line, double offset)
    {
        var linesAndPoints = GetConnectedLines(line);
        var lastIndex = ComputeMaxIterations(linesAndPoints.Count);
        Queue<IRevitLine> queue = new Queue<IRevitLine>(linesAndPoints);
        int index = 0;
        while (queue.Any())
        {
            var candidate = queue.Dequeue();
            var newLine = FindIntersectionLine(candidate, line, offset);
            if (newLine != null)
            {
                queue.Enqueue(newLine );
                index++;
                if (index > lastIndex)
                {
                    throw new InfiniteQueueException();
                }
            }
        }
    }

    /// <summary>
    /// Gives 2·count² under six edges and 5·count from six on, with at least 10: count 2 gives 8,
    /// raised to 10; count 3 gives 18; count 10 gives 50.
    /// </summary>
    private int ComputeMaxIterations(int count)
    {
        return Math.Max(count < 6 ? (int)(2 * Math.Pow(count, 2)) : 5 * count, 10);
    }

    /// <summary>
    /// Returns null when the edge needs no more work, the edge itself when it must be retried
    /// later, or the flipped edge when that edge still crosses the border.
    /// </summary>
    private IRevitLine FindIntersectionLine(IRevitLine line,IRevitLine realBorder, double offset)
    {
        var keyPairs = lineToTriangles[line].ToList();
        // An edge with fewer or more than two adjacent triangles cannot be flipped and is dropped
        // from the queue.
        if (keyPairs.Count != 2)
            return null;
        // A non-convex pair cannot be flipped now; returning the edge puts it back at the end of
        // the queue, so it is retried after other flips.
        if (!keyPairs[0].IsConvexWith(keyPairs[1]))
            return line;
        var newPoints = FlipWithNeighbor(keyPairs[0], keyPairs[1], offset);
        if (newPoints.Count != 2)
            return line;
        removedSegments.AddRange(newPoints);
        var newLine=newPoints[0].FindSharedEdge(newPoints[1]);
        // The flipped edge lying on the border within 1e-5 means this part of the border is
        // fitted.
        if (newLine.AreSame(realBorder, 1e-5)) return null;
        var intersection = realBorder.Intersect(newLine);
        if (intersection==null)
            return null;
        // The flipped edge only needs more work if it crosses the border at least MinLineLength
        // from both border ends; a crossing near an end counts as done.
        if (intersection.DistanceTo(realBorder.StartPoint)>=GlobalTolerance.MinLineLength&&
            intersection.DistanceTo(realBorder.EndPoint) >= GlobalTolerance.MinLineLength)
        {
            return newLine;
        }
        return null;

    }

    private IList<IRevitLine> GetConnectedLines(IRevitLine line)
    {
        // The small 0.001 margin keeps the search to triangles around the line itself.
        var expandedBoundingBox=boundsCalculator.ComputeBounds(line,0.001,false);
        var intersectedSegments=triangleIndex2.Intersects(expandedBoundingBox);
        var intersectedLines = intersectedSegments.SelectMany(t => t.GetBoundaryLines()).Distinct().ToList();
        // Triangle edges touching the border at an endpoint do not cross it, so they are left
        // out of the candidates.
        intersectedLines = intersectedLines.Where(l => !ShareEndpoint(l, line)).ToList();
        var linePoints=Enumerable.Range(0,2).Select(line.GetEndPoint)
        .ToList();
        // Edges identical to the line are dropped, as are crossings within MinLineLength of either
        // border end.
        var intervenedLines=intersectedLines
        .Where(l => !l.AreSame(line, 1e-5))
        .Select(l => (Line: l, Point: l.Intersect(line)))
        .Where(pair => pair.Point != null)
        .Where(pair => linePoints.All(p => p.DistanceTo(pair.Point) >= GlobalTolerance.MinLineLength))
        .Select(pair => pair.Line)
        .ToList();
        return intervenedLines;
    }

    /// <summary>
    /// Compares endpoints with the == operator rather than the tolerance checks used elsewhere in
    /// this class.
    /// </summary>
    private bool ShareEndpoint(IRevitLine line, IRevitLine sourceBorder)
    {
        return line.StartPoint == sourceBorder.StartPoint || 
               line.StartPoint == sourceBorder.EndPoint || 
               line.EndPoint == sourceBorder.StartPoint ||
               line.EndPoint == sourceBorder.EndPoint;
    }

    /// <summary>
    /// Each distinct vertex is converted to local coordinates once through the map, so triangles
    /// sharing a vertex get the same converted point.
    /// </summary>
    private IList<ITriangle> CreateTriangles(IList<SurfaceTriangle2> pairs)
    {
        var points = BuildPointMap(pairs);
        var triangles = pairs.Select(p => CreateTriangleFrom(p, points))
            .Select(ApplyTypeAndHost)
            .ToList();
        return triangles; 
    }

    private void AddTrianglesToDocument(IList<SurfaceTriangle2> pairs)
    {
        // Unlike CreateTriangles, these triangles keep their vertices as they are, with no
        // conversion to local coordinates and no type or host.
        new GeometryHelpers().CreateTriangleShapes(Document, pairs.Select(p => new SurfaceTriangle(p.GetVertices().ToList())).Cast<ITriangle>().ToList()
            , 1
            );
    }

    private ITriangle CreateTriangleFrom(SurfaceTriangle2 triangle, Dictionary<EnvPoint, EnvPoint> adjustedPoints)
    {
        return new SurfaceTriangle(triangle.GetVertices().Select(p => adjustedPoints[p]).ToList());
    }

    private Dictionary<EnvPoint, EnvPoint> BuildPointMap(IList<SurfaceTriangle2> pairs)
    {
        return pairs
            .SelectMany(pair => pair.GetVertices())
            .ToHashSet()
            .ToDictionary(p => p, TransformPointToLocal);
    }

    private ITriangle ApplyTypeAndHost(ITriangle t)
    {
        t.Type = Type;
        t.HostElementId=HostElementId;
        return t;
    }

    /// <summary>The border the point lies on: the nearest of the borders.</summary>
    private static IRevitLine GetBorders(IList<IRevitLine> borders, EnvPoint point, double offset)
    {
        // offset is not used; First throws if borders is empty.
        return borders.OrderBy(border => border.Distance(point)).First();
    }

    /// <summary>
    /// Splits this triangle in two at the point's projection onto its nearest border; returns an
    /// empty list when the projection already coincides with a vertex within 1e-7.
    /// </summary>
    public IList<ITriangle> GetTrianglesAtPoint(EnvPoint listPoints, double offset)
    {
        IRevitLine sectionLines = GetBorders(Borders, listPoints, offset);
        var projectedPoint=sectionLines.Project(listPoints).Item1;
        if (Points.Any(p => p.AreCoincident(projectedPoint, 1e-7))) return new List<ITriangle>();
        // The vertex that lies at neither end of the border is the one opposite the border; if
        // every vertex matches a border end, no split is made.
        var firstPoint = Points.FirstOrDefault(p => !p.AreCoincident(sectionLines.StartPoint, 1e-7) && !p.AreCoincident(sectionLines.EndPoint, 1e-7));

        if (firstPoint == null) return new List<ITriangle>() ;
        // The two halves join the opposite vertex to each border end and to the projected point; a
        // half that collapses into a line is dropped.
        return new List<ITriangle>() {
                new SurfaceTriangle(new List<EnvPoint>(){
                    firstPoint, sectionLines.StartPoint, projectedPoint}),
                new SurfaceTriangle(new List<EnvPoint>(){
                        firstPoint, sectionLines.EndPoint,projectedPoint })
        }
        .Where(x => !x.IsCollinear())
        .ToList();
    }
}
