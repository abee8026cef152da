/*
 * Maintains a triangulated surface in two structures that must agree: an R-tree (triangleIndex2)
 * keyed by triangle bounds, and lineToTriangles, which maps each boundary line to the triangles
 * that own it. Short edges are removed in one of two ways: moving a vertex onto a point of the
 * edge, or rebuilding the triangle and its neighbour around a chord. Any triangle that still has a
 * short edge is pushed onto the caller's stack for another pass. Inserting a point splits the
 * triangle that holds it, then ProcessBorderLines keeps flipping triangle pairs until no work is
 * left, and throws if a whole round changes nothing. Each replacement takes the old triangles out
 * of both structures and puts the new ones into both, so lookups through either one stay
 * consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.ExceptionsNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle {

    /// <summary>
    /// Collapses the short edge by moving a vertex onto a split point on that edge. Every triangle
    /// touching that vertex is rebuilt, and any duplicates this creates are dropped.
    /// </summary>
    private void ResolveShortEdge(SurfaceTriangle2 triangle, double minLength, Stack<SurfaceTriangle2> pending)
    {
        triangle.GetId();
        var shortEdge = triangle.FindEdgeShorterThan(minLength);
        // If no other triangle owns the short edge, it lies on the open border. The triangle is
        // then dropped from both structures and nothing replaces it.
        var neighbor = FindNeighborAcross(triangle, shortEdge);

        if (neighbor == null)
        {
            RemoveFromTree(triangle);
            UnregisterEdges(triangle);
            return;
        }

        EnvPoint splitPoint;
        // The vertex found for the short edge is projected onto that edge, and the projected point
        // becomes the split point.
        var vertex = triangle.FindVertexOnLine(shortEdge);
        splitPoint = shortEdge.Project(vertex).Item1;
        // When AreEndpointsNear rejects the projected point, GetEndPointNear supplies the point
        // used instead.
        if (!AreEndpointsNear(shortEdge, splitPoint, minLength))
        {
            splitPoint = GetEndPointNear(shortEdge, splitPoint, minLength);
        }

        var splitTriangles = neighbor.SplitAroundPoint(shortEdge, splitPoint, minLength);
        // The old pair is removed only after the split has been computed from them.
        // BuildLinesBetween only adds to the R-tree, so the split triangles' edges are registered
        // separately below.
        RemoveFromTree(neighbor);
        RemoveFromTree(triangle);
        UnregisterEdges(neighbor);
        UnregisterEdges(triangle);
        BuildLinesBetween(splitTriangles);

        foreach (var splitTriangle in splitTriangles)
        {
            RegisterEdges(splitTriangle);
        }

        // These lookups run after the old pair has left the index, so they find only triangles
        // that still use the old vertex. Each one is replaced by a copy whose vertex sits at
        // splitPoint.
        var touching = GetTrianglesContaining(vertex);
        var rebuilt = new List<SurfaceTriangle2>();
        foreach (var touchingTriangle in touching)
        {
            RemoveFromTree(touchingTriangle);
            UnregisterEdges(touchingTriangle);

            SurfaceTriangle2 replacement;
            replacement = MoveVertex(touchingTriangle, vertex, splitPoint);
            rebuilt.Add(replacement);
            AddToTree(replacement);
            RegisterEdges(replacement);
        }

        // Moving a vertex can make two triangles coincide. Those are removed, and triangles
        // removed here are not re-queued.
        var removed = RemoveDuplicateTrianglesAt(splitPoint, minLength);
        // Only rebuilt triangles that survived and still have a short edge are pushed. The split
        // triangles themselves are not pushed.
        foreach (var candidate in rebuilt
                     .Except(removed)
                     .Where(t => t.HasEdgeShorterThan(minLength))
                     .ToList())
        {
            pending.Push(candidate);
        }

    }

    /// <summary>
    /// Looks at triangles near the point that contain it and finds groups sharing all three
    /// boundary lines. Every member of a group is removed, the first one found included. For
    /// example, if A and B share their three lines, both A and B leave the index and the edge map,
    /// and both are returned.
    /// </summary>
    private IList<SurfaceTriangle2> RemoveDuplicateTrianglesAt(EnvPoint point, double tolerance)
    {
        var bounds = this.boundsCalculator.ComputeBounds(point, tolerance, false);
        var candidates = triangleIndex2.Intersects(bounds)
            .Where((SurfaceTriangle2 t) => t.ContainsPoint(point))
            .ToList();
        var duplicates = new List<SurfaceTriangle2>();

        foreach (var candidate in candidates)
        {
            if (!duplicates.Contains(candidate))
            {
                var matching = candidates
                    .Where((SurfaceTriangle2 t) => !duplicates.Contains(t))
                    .Where((SurfaceTriangle2 t) => t != candidate)
                    .Where((SurfaceTriangle2 t) => HasSameEdges(t, candidate))
                    .ToList();

                if (matching.Any())
                {
                    duplicates.AddRange(matching);
                    duplicates.Add(candidate);
                }
            }
        }

        foreach (var duplicate in duplicates)
        {
            RemoveFromTree(duplicate);
            UnregisterEdges(duplicate);
        }

        return duplicates;
    }

    private bool HasSameEdges(SurfaceTriangle2 first, SurfaceTriangle2 second)
    {
        // Counts lines of the first triangle that also appear in the second, using the lines' own
        // equality. The triangles match only when all three are shared.
        return first.GetBoundaryLines().Count(line => second.GetBoundaryLines().Contains(line)) == 3;
    }

    /// <summary>
    /// Builds a triangle whose two lines at oldVertex now end at newVertex instead. The third line
    /// is kept as it is.
    /// </summary>
    private SurfaceTriangle2 MoveVertex(SurfaceTriangle2 triangle, EnvPoint oldVertex, EnvPoint newVertex)
    {
        var linesAtVertex = triangle.GetBoundaryLines()
            .Where(line => line.StartPoint == oldVertex || line.EndPoint == oldVertex)
            .ToList();
        var newLines = new List<IRevitLine>();

        foreach (var line in linesAtVertex)
        {
            var otherEnd = Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .FirstOrDefault(point => point != oldVertex);
            // A line between the same two points may already exist in a nearby triangle, in either
            // direction. If so, that line object is reused instead of the new one, so
            // lineToTriangles links both triangles through one key.
            IRevitLine candidate = new EnvLine(newVertex, otherEnd);
            var bounds = boundsCalculator.ComputeBounds(candidate, 0.001, false);
            var existing = triangleIndex2.Intersects(bounds)
                .SelectMany(t => t.GetBoundaryLines())
                .ToHashSet()
                .ToList()
                .FirstOrDefault(existingLine => (
                    (existingLine.StartPoint == candidate.StartPoint && existingLine.EndPoint == candidate.EndPoint) ||
                    (existingLine.StartPoint == candidate.EndPoint && existingLine.EndPoint == candidate.StartPoint)
                ));
            var chosen = existing ?? candidate;

            newLines.Add(chosen);
        }

        // The one line that does not touch oldVertex.
        var remaining = triangle.GetBoundaryLines().Except(linesAtVertex).FirstOrDefault();

        return new SurfaceTriangle2(newLines.Append(remaining).ToList(), this.borderChecker);
    }

    /// <summary>
    /// Searches a 0.001 box around the point, then keeps only triangles that actually contain it.
    /// </summary>
    private IList<SurfaceTriangle2> GetTrianglesContaining(EnvPoint point)
    {
        var bounds = boundsCalculator.ComputeBounds(point, 0.001, false);

        return triangleIndex2.Intersects(bounds)
            .Where((SurfaceTriangle2 t) => t.ContainsPoint(point))
            .ToList();
    }

    /// <summary>
    /// Removes a short edge by rebuilding the triangle and its neighbour around a chord instead of
    /// moving a vertex. Every rebuilt triangle that still has a short edge is pushed back onto the
    /// stack.
    /// </summary>
    private void FlipShortEdge(SurfaceTriangle2 triangle, double minLength, Stack<SurfaceTriangle2> pending)
    {
        var shortEdge = triangle.FindEdgeShorterThan(minLength);
        var neighbor = FindNeighborAcross(triangle, shortEdge);

        if (neighbor == null)
        {
            RemoveFromTree(triangle);
            UnregisterEdges(triangle);
            return;
        }

        var rebuilt = SplitPairAlongEdge(triangle, neighbor, shortEdge, minLength);
        RemoveFromTree(triangle);
        RemoveFromTree(neighbor);
        UnregisterEdges(triangle);
        UnregisterEdges(neighbor);
        // Adds the rebuilt triangles to the R-tree only; their edges are registered in the loop
        // below.
        BuildLinesBetween(rebuilt);

        foreach (var rebuiltTriangle in rebuilt)
        {
            RegisterEdges(rebuiltTriangle);
        }

        foreach (var candidate in rebuilt
                     .Where((SurfaceTriangle2 t) => t.HasEdgeShorterThan(minLength))
                     .ToList()
                 )
        {
            pending.Push(candidate);
        }
    }

    /// <summary>
    /// The chord joins the neighbour's vertex to the vertex found at the short edge. Each of the
    /// triangle's two remaining lines is paired with the neighbour line that shares an endpoint
    /// with it, giving one new triangle per line.
    /// </summary>
    private IList<SurfaceTriangle2> SplitPairAlongEdge(SurfaceTriangle2 triangle, SurfaceTriangle2 neighbor, IRevitLine edge, double minLength)
    {
        var oppositeVertex = neighbor.FindVertexOnLine(edge);
        var shortVertex = triangle.FindShortEdgeVertex(minLength);
        var chord = new EnvLine(oppositeVertex, shortVertex);
        var triangleLines = triangle.GetBoundaryLines()
            .Where((IRevitLine line) => line != edge)
            .ToList();
        var neighborLines = neighbor.GetBoundaryLines()
            .Where((IRevitLine line) => line != edge)
            .ToList();
        var result = new List<SurfaceTriangle2>();

        foreach (var line in triangleLines)
        {
            SurfaceTriangle2 created;
            var adjacent = neighborLines
                .FirstOrDefault((IRevitLine candidate) => this.HasCommonEndpoint(candidate, line));

            created = new SurfaceTriangle2(new List<IRevitLine>() { line, chord, adjacent }, borderChecker);
            result.Add(created);
        }

        return result;
    }

    private bool HasCommonEndpoint(IRevitLine first, IRevitLine second)
    {
        // Points are compared with ==, so endpoints that are close but not equal do not count as
        // shared.
        return
            first.StartPoint == second.StartPoint ||
            first.StartPoint == second.EndPoint ||
            first.EndPoint == second.StartPoint ||
            first.EndPoint == second.EndPoint;
    }
    /// <summary>
    /// Returns the first owner of the edge other than the given triangle. It returns null when the
    /// edge is unregistered or the triangle is its only owner.
    /// </summary>
    private SurfaceTriangle2 FindNeighborAcross(SurfaceTriangle2 triangle, IRevitLine edge)
    {
        if (!lineToTriangles.ContainsKey(edge))
        {
            return null;
        }
        return this.lineToTriangles[edge].FirstOrDefault(t => t != triangle);
    }

    private IEnumerable<SurfaceTriangle2> SplitWithEdges(SurfaceTriangle2 triangle, IRevitLine line, EnvPoint point, IList<IRevitLine> edges)
    {
        return triangle.SplitWithEdges(line, point, edges);
    }

    /// <summary>
    /// Keeps each piece only if it is longer than GlobalTolerance.MinLineLength. For example, a
    /// point at the start of the line yields only the piece from the point to the end, and a point
    /// near both ends yields an empty list.
    /// </summary>
    private IList<IRevitLine> SplitLineAt(IRevitLine line, EnvPoint point)
    {
        var parts = new List<IRevitLine>();

        if (line.StartPoint.DistanceTo(point) > GlobalTolerance.MinLineLength)
        {
            parts.Add(new EnvLine(line.StartPoint, point));
        }

        if (line.EndPoint.DistanceTo(point) > GlobalTolerance.MinLineLength)
        {
            parts.Add(new EnvLine(point, line.EndPoint));
        }

        return parts;
    }

    /// <summary>
    /// Points outside every triangle are ignored. SplitAtPoint already indexes and registers the
    /// pieces, so only the old triangle is removed afterwards.
    /// </summary>
    private void InsertPoint(EnvPoint point, double tolerance)
    {
        var containing = FindTriangleContaining(point);
        if (containing == null)
        {
            return;
        }

        var created = SplitAtPoint(containing, point);
        RemoveFromTree(containing);
        UnregisterEdges(containing);

        // Border reshaping runs only in accurate mode or once isBuilt is set.
        if (this.IsAccurateMode() || IsBuilt())
        {
            ProcessBorderLines(created, tolerance);
        }
    }

    private bool IsBuilt()
    {
        return this.isBuilt;
    }

    /// <summary>
    /// Processes the queue in rounds. remaining counts the triangles left in the current round, and
    /// when it reaches zero the next round's size is taken from the queue. If the queue then holds
    /// exactly the triangles the previous round started with, the flips made no progress, and the
    /// method throws. For example, it starts with {A,B}; if flipping A just returns A and B again,
    /// the queue is {A,B} after the round and the exception fires.
    /// </summary>
    private void ProcessBorderLines(IList<SurfaceTriangle2> triangles, double tolerance)
    {
        if (!triangles.Any())
        {
            return;
        }

        var queue = new Queue<SurfaceTriangle2>(triangles);
        var remaining = queue.Count;
        var snapshot = queue.ToList();

        while (queue.Any())
        {
            var current = queue.Dequeue();
            // Triangles already replaced by an earlier flip are no longer in the index. They are
            // skipped without being counted against remaining.
            if (IsInTree(current))
            {
                foreach (var reshaped in ReshapeWithNeighbor(current, tolerance))
                {
                    if (!queue.Contains(reshaped))
                    {
                        queue.Enqueue(reshaped);
                    }
                }
                remaining--;

                if (remaining == 0)
                {
                    remaining = queue.Count;
                    if (HasSameContents(snapshot, queue))
                    {
                        throw new InfiniteTrianglesReshapingException();
                    }
                    snapshot = queue.ToList();
                }
            }
        }
    }

    /// <summary>
    /// Compares the two collections as sets of triangles and ignores order.
    /// </summary>
    private bool HasSameContents(List<SurfaceTriangle2> snapshot, Queue<SurfaceTriangle2> queue)
    {
        if (queue.Count != snapshot.Count)
        {
            return false;
        }

        foreach (var triangle in snapshot)
        {
            if (!queue.Contains(triangle))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsInTree(SurfaceTriangle2 triangle)
    {

        // Queries the index with the triangle's own bounds and checks for that exact entry.
        return triangleIndex2.Intersects(triangle.GetBounds())
            .Any(t => t == triangle);
    }

    /// <summary>
    /// Flips with the first neighbour that forms a convex pair in which either vertex found on the
    /// shared line lies strictly inside the other triangle. It returns an empty list when no line
    /// qualifies. Each boundary line must be a key in lineToTriangles, because the indexer is used
    /// here without a ContainsKey check.
    /// </summary>
    private IList<SurfaceTriangle2> ReshapeWithNeighbor(SurfaceTriangle2 triangle, double tolerance)
    {
        foreach (var line in triangle.GetBoundaryLines())
        {
            var neighbor = lineToTriangles[line]
                .FirstOrDefault(t => t != triangle);

            if (neighbor != null && triangle.IsConvexWith(neighbor))
            {
                if (neighbor.IsStrictlyInside(triangle.FindVertexOnLine(line)) || triangle.IsStrictlyInside(neighbor.FindVertexOnLine(line)))
                {
                    return FlipWithNeighbor(triangle, neighbor, tolerance);
                }
            }
        }

        return new List<SurfaceTriangle2>();
    }

    /// <summary>
    /// The tolerance passed in is used as the minimum edge length. When the flip is refused, the
    /// unchanged pair is returned, which re-queues them in ProcessBorderLines.
    /// </summary>
    private IList<SurfaceTriangle2> FlipWithNeighbor(SurfaceTriangle2 first, SurfaceTriangle2 second, double minLength)
    {
        var flipped = first.SplitByNeighbor(second);

        // The flip is applied only when SplitByNeighbor returns exactly two triangles.
        if (flipped.Count != 2)
        {
            return new List<SurfaceTriangle2>() { first, second };
        }

        // Unless IsFlagged is set, a flip that would create a short edge is refused.
        if (!this.IsFlagged() && flipped.Any((SurfaceTriangle2 t) => t.HasEdgeShorterThan(minLength)))
        {
            return new List<SurfaceTriangle2>() { first, second };
        }

        RemoveFromTree(first);
        RemoveFromTree(second);
        BuildLinesBetween(flipped);
        UnregisterEdges(first);
        UnregisterEdges(second);

        foreach (var flippedTriangle in flipped)
        {
            RegisterEdges(flippedTriangle);
        }

        return flipped;
    }

    private void RegisterEdges(SurfaceTriangle2 triangle)
    {
        foreach (var line in triangle.GetBoundaryLines())
        {
            AddEdgeOwner(line, triangle);
        }
    }

    private void UnregisterEdges(SurfaceTriangle2 triangle)
    {
        foreach (var line in triangle.GetBoundaryLines())
        {
            RemoveEdgeOwner(line, triangle);
        }
    }

    /// <summary>
    /// Joins the point to each vertex with a spoke. Each boundary line together with the two spokes
    /// reaching its endpoints forms a new triangle. Pieces that fail IsConstructed are skipped, so
    /// a point on an edge typically gives two triangles instead of three.
    /// </summary>
    private IList<SurfaceTriangle2> SplitAtPoint(SurfaceTriangle2 triangle, EnvPoint point)
    {
        var result = new List<SurfaceTriangle2>();
        var spokes = triangle.GetVertices()
            .Select(vertex => new EnvLine(point, vertex))
            .ToList();

        foreach (var line in triangle.GetBoundaryLines())
        {
            var endPoints = Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .ToList();
            var touching = spokes
                .Where((EnvLine spoke) => endPoints.Any(endPoint => endPoint == spoke.StartPoint || endPoint == spoke.EndPoint))
                .ToList();
            if (touching.Count == 2)
            {
                var lines = touching.Append<IRevitLine>(line).ToList();
                var created = new SurfaceTriangle2(lines, this.borderChecker);

                if (created.IsConstructed())
                {
                    result.Add(created);
                    this.RegisterEdges(created);
                    this.AddToTree(created);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// The existence check keeps a triangle from being stored twice in the R-tree.
    /// </summary>
    private void AddToTree(SurfaceTriangle2 triangle)
    {
        if (triangleIndex2.Intersects(triangle.GetBounds()).Any(t => t == triangle))
        {
            return;
        }

        triangleIndex2.Add(triangle.GetBounds(), triangle);
    }

    /// <summary>
    /// Only adds to the R-tree; callers register the edges themselves.
    /// </summary>
    private void BuildLinesBetween(IList<SurfaceTriangle2> triangles)
    {
        foreach (SurfaceTriangle2 triangle in triangles)
        {
            this.AddToTree(triangle);
        }
    }

    private void RemoveFromTree(SurfaceTriangle2 triangle)
    {
        // Deletion uses the triangle's current bounds, so it must run before any change that would
        // alter them.
        this.triangleIndex2.Delete(triangle.GetBounds(), triangle);
    }

    /// <summary>
    /// The HashSet ignores a triangle that is already registered for the same line.
    /// </summary>
    private void AddEdgeOwner(IRevitLine line, SurfaceTriangle2 triangle)
    {
        if (!this.lineToTriangles.ContainsKey(line))
        {
            this.lineToTriangles.Add(line, new HashSet<SurfaceTriangle2>());
        }

        this.lineToTriangles[line].Add(triangle);
    }

    /// <summary>
    /// An empty owner set is removed, so a key in lineToTriangles always has at least one owner.
    /// </summary>
    private void RemoveEdgeOwner(IRevitLine line, SurfaceTriangle2 triangle)
    {
        if (!this.lineToTriangles.ContainsKey(line))
        {
            return;
        }

        var owners = lineToTriangles[line];
        owners.Remove(triangle);

        if (!owners.Any())
        {
            lineToTriangles.Remove(line);
        }
    }

    /// <summary>
    /// Returns the first index hit that contains the point. For a point on a shared edge, that is
    /// whichever triangle the R-tree yields first.
    /// </summary>
    private SurfaceTriangle2 FindTriangleContaining(EnvPoint point)
    {
        var bounds = boundsCalculator.ComputeBounds(point, 0.001, false);
        return triangleIndex2.Intersects(bounds)
            .FirstOrDefault(t => t.ContainsPoint(point));
    }

    /// <summary>
    /// Gathers the boundary lines of every triangle whose bounds meet the search box. Shared lines
    /// appear more than once, which does not change which line is nearest.
    /// </summary>
    private IRevitLine FindNearestLineAround(EnvPoint point, double maxDistance)
    {
        var bounds = this.boundsCalculator.ComputeBounds(point, maxDistance, false);
        var lines = this.triangleIndex2.Intersects(bounds)
            .SelectMany((SurfaceTriangle2 t) => t.GetBoundaryLines())
            .ToList();

        return this.FindNearestLine(lines, point, maxDistance);
    }

    /// <summary>
    /// Measures each line by its distance to the point's projection onto it. When no line is within
    /// maxDistance, the default tuple is returned, so the result is null.
    /// </summary>
    private IRevitLine FindNearestLine(IList<IRevitLine> lines, EnvPoint point, double maxDistance)
    {
        return lines
            .Select(line => (line, line.Project(point).Item1.DistanceTo(point)))
            .Where(pair => pair.Item2 <= maxDistance)
            .OrderBy(pair => pair.Item2)
            .FirstOrDefault().Item1;
    }

    /// <summary>
    /// Clears the collected intersection lines, then reshapes the border triangles with the given
    /// tolerance.
    /// </summary>
    private void ResetIntersectionLines(double tolerance)
    {
        finIntersectionLines = new List<IRevitLine>();
        ProcessBorderLines(borderLines, tolerance);
    }
}
