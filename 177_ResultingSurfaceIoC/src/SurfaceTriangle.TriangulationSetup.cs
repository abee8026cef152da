/*
 * Builds and refines the triangle mesh held by the partial SurfaceTriangle. It can seed a regular
 * grid of paired triangles, and it prepares input geometry by splitting intersection lines,
 * dropping short pieces and snapping border points onto the plane borders. It then inserts points
 * and repairs triangles that have short edges. Triangles are kept in an R-tree and in a map from
 * each line to the triangles using it, and every change removes old and adds new triangles in
 * both. CollectTriangles fixes the order: insert uncovered points, resolve short edges, then
 * return every indexed triangle.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ITriangle
{
    #region PrivateRegion

    #region Triangle
    /// <summary>
    /// Dimension 0 of the entry's bounds is taken as X and dimension 1 as Y, and the grid is laid
    /// out in the z = 0 plane.
    /// </summary>
    void BuildGrid(SpatialEntry entry)
    {
        var minX = entry.GetBounds().get(0).Value.min;
        var maxX = entry.GetBounds().get(0).Value.max;
        // Adding 1 to the span, together with the origin shifted by 0.5 below, makes the grid run
        // from min - 0.5 to max + 0.5 on each axis.
        double gridSizeX = maxX - minX + 1d;
        var minY = entry.GetBounds().get(1).Value.min;
        var maxY = entry.GetBounds().get(1).Value.max;
        double gridSizeY = maxY - minY + 1d;
        // In FixedCount mode the row and column counts are used as given; otherwise the count
        // comes from the spacing, e.g. span 10 with distance 3 gives (int)3.33 + 1 = 4 points.
        int numPointsX = Math.Max(2, entry.GetItem().Equals(GridSpacingMode.FixedCount) ? entry.GetRow() : CellCount(gridSizeX, entry.GetDistance()));
        int numPointsY = Math.Max(2, entry.GetItem().Equals(GridSpacingMode.FixedCount) ? entry.GetColumn() : CellCount(gridSizeY, entry.GetDistance()));
        // Grid spacing is span over gaps: with numPointsX = 5 and gridSizeX = 11, cellSizeX = 11 /
        // 4 = 2.75. Each axis keeps at least two points, so there is always at least one gap.
        double cellSizeX = gridSizeX / (numPointsX - 1);
        double cellSizeY = gridSizeY / (numPointsY - 1);
        var gridPoints = new EnvPoint[numPointsX, numPointsY];
        var horizontalLines = new IRevitLine[numPointsX - 1, numPointsY];
        var verticalLines = new IRevitLine[numPointsX, numPointsY - 1];
        var diagonalLines = new IRevitLine[numPointsX - 1, numPointsY - 1];
        // The origin sits half a unit below the minimum, so the grid covers the bounds with half a
        // unit to spare on every side.
        var originPointX = entry.GetBounds().get(0).Value.min - 0.5;
        var originPointY = entry.GetBounds().get(1).Value.min - 0.5;
        for (int i = 0; i < numPointsX; i++)
        {
            for (int j = 0; j < numPointsY; j++)
            {
                gridPoints[i, j] = new EnvPoint(originPointX + cellSizeX * i, originPointY + cellSizeY * j, 0);
            }
        }
        for (int i = 0; i < numPointsX - 1; i++)
        {
            for (int j = 0; j < numPointsY; j++)
            {
                horizontalLines[i, j] = new EnvLine(gridPoints[i, j], gridPoints[i + 1, j]);
            }
        }
        for (int i = 0; i < numPointsX; i++)
        {
            for (int j = 0; j < numPointsY - 1; j++)
            {
                verticalLines[i, j] = new EnvLine(gridPoints[i, j], gridPoints[i, j + 1]);
            }
        }
        for (int i = 0; i < numPointsX - 1; i++)
        {
            for (int j = 0; j < numPointsY - 1; j++)
            {
                // Each diagonal runs from the cell's lower-right point to its upper-left point,
                // splitting the cell into two triangles that share it.
                diagonalLines[i, j] = new EnvLine(gridPoints[i + 1, j], gridPoints[i, j + 1]);
            }
        }
        for (int i = 0; i < numPointsX - 1; i++)
        {
            for (int j = 0; j < numPointsY - 1; j++)
            {
                // Lower-left triangle of cell (i, j): bottom edge, left edge and the shared
                // diagonal. Neighbouring cells reuse the same line objects, so a line keyed in the
                // per-line map leads to both triangles beside it.
                var triangle1 = new SurfaceTriangle2(new List<IRevitLine>
                {
                    horizontalLines[i, j],
                    verticalLines[i,j],
                    diagonalLines[i,j]
                }, borderChecker);
                AddTriangleInTrianglePerLine(triangle1);
                AddTriangleInTree(triangle1);
                // Upper-right triangle of the same cell: top edge, right edge and the same
                // diagonal instance as triangle1.
                var triangle2 = new SurfaceTriangle2(new List<IRevitLine>
                {
                    horizontalLines[i, j+1],
                    verticalLines[i+1,j],
                    diagonalLines[i,j]
                }, borderChecker);
                AddTriangleInTrianglePerLine(triangle2);
                AddTriangleInTree(triangle2);
            }
        }
        // The corners are read from the finished point array, so the same objects stored in the
        // grid lines are reused.
        FillHubPoints(gridPoints);
    }
    void FillHubPoints(EnvPoint[,] points)
    {
        var numPointsX = points.GetLength(0) - 1;
        var numPointsY = points.GetLength(1) - 1;
        // The corners are listed in order (0,0), (maxX,0), (maxX,maxY), (0,maxY), walking around
        // the grid's outline.
        corners = new List<EnvPoint> { points[0, 0], points[numPointsX, 0], points[numPointsX, numPointsY], points[0, numPointsY] };
    }
    /// <summary>
    /// The integer cast truncates before adding one, so a size of exactly 9 with spacing 3 gives 4,
    /// and a size of 8.9 gives 3.
    /// </summary>
    int CellCount(double size, double modelSize) { return (int)(size / modelSize) + 1; }
    #endregion--------------------------------

    #region SearchingPoints
    Rectangle ComputeBounds() { return boundsCalculator.ComputeBounds(triangulationPoints, 0.001, false); }

    bool IsMergingMode(TriangulationMode triangulationMode) { return triangulationMode.Equals(TriangulationMode.Merging); }
    /// <summary>
    /// Each intersection line is first passed through TransformBorder, then both of its endpoints
    /// are projected onto the plane, giving new lines.
    /// </summary>
    List<IRevitLine> GetSnappedIntersectionLines() { return IntersectionLines.Select(instance => TransformBorder(instance)).Select(instance => SnapLine(instance)).ToList(); }
    IRevitLine SnapLine(IRevitLine line) { return new EnvLine(ProjectToPlane(line.StartPoint), ProjectToPlane(line.EndPoint)); }
    /// <summary>
    /// Pieces of length at most the tolerance are dropped twice: after splitting at mutual
    /// intersections and again after SplitLinesAtAllPoints, since the second split can leave new
    /// short pieces.
    /// </summary>
    IList<IRevitLine> FilterLines(List<IRevitLine> lines, double tolerance)
    {
        var splittedLines = SplitLines(lines);
        splittedLines = splittedLines.Where(line => line.StartPoint.DistanceTo(line.EndPoint) > tolerance).ToList();
        var longLines = SplitLinesAtAllPoints(splittedLines).Where(line => line.StartPoint.DistanceTo(line.EndPoint) > tolerance).ToList();
        return Initialize(longLines);
    }
    /// <summary>
    /// The R-tree narrows the intersection tests to lines whose bounds overlap, instead of testing
    /// every pair.
    /// </summary>
    List<IRevitLine> SplitLines(List<IRevitLine> lines)
    {
        var resultLines = new List<IRevitLine>();
        var resultTree = BuildLineTree(lines);
        for (int i = 0; i < lines.Count; i++)
        {
            var tmpLine = lines[i];
            var rec = boundsCalculator.ComputeBounds(tmpLine, 0.001, false);
            // The query can return tmpLine itself. Only non-null results from Intersect become
            // split points.
            var intersectionPoints = resultTree.Intersects(rec).Select(instance => tmpLine.Intersect(instance)).Where(instance => instance != null).ToList();
            var intersectionLines = SplitLineByPoints(tmpLine, intersectionPoints);
            resultLines.AddRange(intersectionLines);
        }
        return resultLines;
    }
    RTree<IRevitLine> BuildLineTree(List<IRevitLine> lines)
    {
        var resultTree = new RTree<IRevitLine>();
        foreach (var line in lines)
        {
            var rec = boundsCalculator.ComputeBounds(line, 0.001, false);
            resultTree.Add(rec, line);
        }
        return resultTree;
    }
    #endregion-----------------------------

    #region Triangulation
    /// <summary>
    /// When DoPreliminaryTriangulation is false, the tree is filled from the triangles in
    /// lineToTriangles. Otherwise it starts empty.
    /// </summary>
    RTree<SurfaceTriangle2> GetTriangleTree()
    {
        if (!DoPreliminaryTriangulation)
            return BuildTriangleTree();
        return CreateEmptyTriangleTree();
    }
    RTree<SurfaceTriangle2> CreateEmptyTriangleTree() { return new RTree<SurfaceTriangle2>(); }
    RTree<SurfaceTriangle2> BuildTriangleTree()
    {
        var resultTree = new RTree<SurfaceTriangle2>();
        // A triangle is listed under each of its edges, so the HashSet keeps one copy before the
        // triangles are added to the tree.
        var allPlaneBordersTriangles = lineToTriangles.SelectMany(instance => instance.Value).ToHashSet();
        foreach (var border in allPlaneBordersTriangles)
        {
            resultTree.Add(border.GetBounds(), border);
        }
        return resultTree;
    }
    #endregion--------------------------

    #region SetPointsToMesh
    IList<EnvPoint> GetSnappedPoints(double tolerance)
    {
        return GetBorderPoints(tolerance).Select(point => ProjectToPlane(point)).ToList();
    }
    IList<EnvPoint> GetBorderPoints(double tolerance)
    {
        // Tessellated points from all border lines are snapped onto the plane borders, then
        // reduced with the point merger at the given tolerance.
        var borderPoints = borderLines.SelectMany(line => line.Tessellate()).ToList().Select(point => SnapToBorder(point)).ToList();
        return pointMerger.FindPointsWithin(borderPoints, tolerance, false);
    }
    /// <summary>
    /// Returns the point unchanged when no plane border passes within 1e-5 of it.
    /// </summary>
    EnvPoint SnapToBorder(EnvPoint point)
    {
        // Picks the border whose projection of the point is nearest, as long as that distance is
        // within 1e-5.
        var onLines = PlaneBorders.Select((instance, i) => (instance, instance.Project(point).Item1.DistanceTo(point))).ToList().OrderBy(instance => instance.Item2).FirstOrDefault(instance => instance.Item2 <= 1e-5).instance;
        if (onLines == null)
            return point;
        var endPoint = onLines.Project(point).Item1;
        // If the projection lies within 1e-5 of an endpoint of that border, the endpoint object is
        // returned instead of a new point. This keeps vertices shared, which IsPointOnLine relies
        // on because it checks endpoints by reference.
        var resultPoint = Enumerable.Range(0, 2).Select(instance => onLines.GetEndPoint(instance)).ToList().OrderBy(instance => instance.DistanceTo(endPoint)).FirstOrDefault(instance => instance.DistanceTo(endPoint) < 1e-5) ?? endPoint;
        return resultPoint;
    }
    #endregion-------------------------------

    #region PlaneBorders
    Dictionary<IRevitLine, HashSet<SurfaceTriangle2>> GetLineTriangles()
    {
        if (!DoPreliminaryTriangulation)
            return BuildLineTriangles();
        return CreateEmptyLineTriangles();
    }
    /// <summary>
    /// The seed mesh is a single triangle built from PlaneBorders. If it cannot be constructed, the
    /// map starts empty.
    /// </summary>
    Dictionary<IRevitLine, HashSet<SurfaceTriangle2>> BuildLineTriangles()
    {
        var planeBordersTriangle = new SurfaceTriangle2(PlaneBorders, borderChecker);
        if (!planeBordersTriangle.IsConstructed())
            return new Dictionary<IRevitLine, HashSet<SurfaceTriangle2>>();
        // Every border maps to the same one-triangle set. ToDictionary throws if PlaneBorders
        // contains the same line twice.
        return PlaneBorders.ToDictionary(instance => instance, instance => new HashSet<SurfaceTriangle2> { planeBordersTriangle });
    }
    Dictionary<IRevitLine, HashSet<SurfaceTriangle2>> CreateEmptyLineTriangles() { return new Dictionary<IRevitLine, HashSet<SurfaceTriangle2>>(); }
    #endregion------------------------------

    #endregion

    #region DevidedRegion

    IList<SurfaceTriangle2> CollectTriangles(double tolerance)
    {
        InsertUncoveredPoints(tolerance);
        AppendNewInnerPoints(tolerance);
        // Querying with the index's own bounds returns every stored triangle.
        return triangleIndex2.Contains(triangleIndex2.getBounds()).ToList();
    }

    #region AppendNewInnerPoints
    void InsertUncoveredPoints(double tolerance)
    {
        // Count is read again on every pass, so points added to triangulationPoints during the
        // loop are also visited.
        for (int i = 0; i < triangulationPoints.Count; i++)
        {
            var point = triangulationPoints[i];
            if (!IsPointCovered(point, tolerance))
                InsertPoint(point, tolerance);
        }
    }
    bool IsPointCovered(EnvPoint point, double tolerance)
    {
        var rTrianglePoint = boundsCalculator.ComputeBounds(point, tolerance, false);
        // Each triangle found is enumerated as its vertices. A point counts as covered only if
        // some vertex is strictly closer than the tolerance.
        var anyPoints = triangleIndex2.Intersects(rTrianglePoint).ToList().SelectMany(instance => instance).Any(instance => instance.DistanceTo(point) < tolerance);
        return anyPoints;
    }
    /// <summary>
    /// Returns the first endpoint, start before end, that is closer than the tolerance, and
    /// otherwise the given point.
    /// </summary>
    EnvPoint GetEndPointNear(IRevitLine line, EnvPoint point, double tolerance)
    {
        var result = Enumerable.Range(0, 2).Select(instance => line.GetEndPoint(instance)).ToList().FirstOrDefault(instance => instance.DistanceTo(point) < tolerance);
        return result == null ? point : result;
    }

    /// <summary>
    /// Finds T-junctions: the mesh is invalid if any vertex lies within 1e-5 of a boundary line of
    /// a nearby triangle without being one of that line's endpoints.
    /// </summary>
    bool IsMeshValid()
    {
        var meshPoints = triangleIndex2.Contains(triangleIndex2.getBounds()).ToList().SelectMany(instance => instance).ToHashSet().ToList();
        foreach (var point in meshPoints)
        {
            var searchWindow = boundsCalculator.ComputeBounds(point, 0.001, false);
            if (triangleIndex2.Intersects(searchWindow).ToList().SelectMany(instance => instance.GetBoundaryLines()).ToList().Any(line => IsPointOnLine(line, point)))
                return false;
        }
        return true;
    }
    bool IsPointOnLine(IRevitLine line, EnvPoint point)
    {
        // Endpoints are excluded by reference only, so a separate point object at an endpoint's
        // exact position still counts as lying on the line.
        if (ReferenceEquals(line.GetEndPoint(0), point))
            return false;
        if (ReferenceEquals(line.GetEndPoint(1), point))
            return false;
        return line.Distance(point) < 1e-5;
    }

    /// <summary>
    /// Points closer than the tolerance to an existing vertex are ignored. A point with no line to
    /// split goes to InsertPoint, and any other point splits that line.
    /// </summary>
    void InsertPoint2(EnvPoint point, double tolerance)
    {
        if (HasNearbyPoint(point, tolerance))
            return;
        var lineForSplit = GetLineForPointSplit(point, tolerance);
        if (lineForSplit == null)
        {
            InsertPoint(point, tolerance);
            return;
        }
        SplitEdge(point, lineForSplit, tolerance);
    }
    bool HasNearbyPoint(EnvPoint filteredPoint, double tolerance)
    {
        var rtPoint = boundsCalculator.ComputeBounds(filteredPoint, tolerance, false);
        var anyPoints = triangleIndex2.Intersects(rtPoint).SelectMany(instance => instance).Any(instance => instance.DistanceTo(filteredPoint) < tolerance);
        return anyPoints;
    }
    void SplitEdge(EnvPoint filteredPoint, IRevitLine lineForSplit, double tolerance)
    {
        var tmpPoint = lineForSplit.Project(filteredPoint).Item1;
        // Skips projections that fall within the fin tolerance of either endpoint, so the split
        // cannot produce a near-degenerate piece.
        if (tmpPoint.DistanceTo(lineForSplit.StartPoint) < GetFinDelaunayTolerance() || tmpPoint.DistanceTo(lineForSplit.EndPoint) < GetFinDelaunayTolerance())
            return;
        // The indexer throws if the line is not in the map. The triangles sharing the line are
        // copied to a list before they are removed from the map and the tree below.
        var changingTriangles = lineToTriangles[lineForSplit].ToList();
        var splitLines = FindLinesAtPoint(lineForSplit, tmpPoint);
        var newTriangles = changingTriangles.SelectMany(instance => instance.SplitWithEdges(lineForSplit, tmpPoint, splitLines)).ToList();
        foreach (var triangle in changingTriangles)
        {
            RemoveTriangleInTree(triangle);
            RemoveTriangleInTrianglePerLine(triangle);
        }
        foreach (var triangle in newTriangles)
        {
            AddTriangleInTree(triangle);
            AddTriangleInTrianglePerLine(triangle);
        }
        // In accurate mode, or once the mesh is built, the new triangles go to border processing.
        // Otherwise only their short edges are repaired.
        if (IsAccurateMode() || IsBuilt())
        {
            ProcessBorderLines(newTriangles, tolerance);
            return;
        }
        AppendNewInnerPoints(newTriangles, tolerance);
    }

    /// <summary>
    /// Every triangle with an edge shorter than the tolerance is resolved (split across the short edge), new short
    /// ones in turn; capped at five steps per starting triangle like the list form.
    /// </summary>
    void AppendNewInnerPoints(double tolerance)
    {
        var pending = new Stack<SurfaceTriangle2>(triangleIndex2.Contains(triangleIndex2.getBounds())
            .Where(instance => instance.HasEdgeShorterThan(tolerance)));
        // The budget is fixed at the start, e.g. 3 short triangles allow 15 pops. Triangles
        // already replaced are still popped, but skipped by the IsInTree check.
        var iterations = pending.Count * 5;
        while (pending.Any() && iterations-- > 0)
        {
            var triangle = pending.Pop();
            if (IsInTree(triangle) && triangle.HasEdgeShorterThan(tolerance))
                ResolveShortEdge(triangle, tolerance, pending);
        }
    }

    /// <summary>
    /// Repairs only the given triangles and those produced from them, with a budget of five per
    /// starting triangle.
    /// </summary>
    void AppendNewInnerPoints(List<SurfaceTriangle2> triangles, double tolerance)
    {
        var resultNewTriangles = triangles.Where(instance => instance.HasEdgeShorterThan(tolerance)).ToList();
        if (!CollectionChecks.HasItems(resultNewTriangles))
            return;
        var resultIterations = resultNewTriangles.Count * 5;
        var trianglesQueue = new Queue<SurfaceTriangle2>(resultNewTriangles);
        while (trianglesQueue.Any())
        {
            var triangle = trianglesQueue.Dequeue();
            // Triangles no longer in the index are dropped without using up the budget. Only
            // handled triangles decrease it, and the loop ends when it reaches zero.
            if (HasOverlappingTriangle(triangle))
            {
                EnqueueNeighbors(triangle, tolerance, trianglesQueue);
                --resultIterations;
                if (resultIterations == 0)
                    break;
            }
        }
    }
    #endregion-------------------------

    void EnqueueNeighbors(SurfaceTriangle2 triangle, double tolerance, Queue<SurfaceTriangle2> triangles)
    {
        var shortEdge = triangle.FindEdgeShorterThan(tolerance);
        // Finds the other triangle on the short edge. Nothing is done when the edge has no
        // neighbour, and the indexer throws if the edge is not in the map.
        var neighbor = lineToTriangles[shortEdge].FirstOrDefault(instance => !instance.Equals(triangle));
        if (neighbor == null)
            return;
        // A non-convex pair cannot be flipped, so the triangle is queued again. The caller's
        // budget stops endless retries.
        if (!triangle.IsConvexWith(neighbor))
        {
            triangles.Enqueue(triangle);
            return;
        }
        foreach (var newTriangle in FlipWithNeighbor(triangle, neighbor, tolerance).Where(instance => instance.HasEdgeShorterThan(tolerance)))
        {
            triangles.Enqueue(newTriangle);
        }
    }
    /// <summary>
    /// True only when a triangle equal to this one is stored in the index, so it works as a check
    /// that the triangle is still in the mesh.
    /// </summary>
    bool HasOverlappingTriangle(SurfaceTriangle2 triangle)
    {
        return triangleIndex2.Intersects(triangle.GetBounds()).Any(instance => instance.Equals(triangle));
    }

    #endregion
}
