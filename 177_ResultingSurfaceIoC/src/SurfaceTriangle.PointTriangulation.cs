/*
 * Builds and refines triangles of a surface. It can split a triangle at a point or at the midpoint
 * of its longest side, test its shape, and run a retried triangulation. The triangulation works on
 * an R-tree of SurfaceTriangle2 items and a map from lines to triangles. SetTriangulationPoints
 * must come before RunTriangulation. Each attempt rebuilds the shared state, inserts points for a
 * radius from ComputeTolerance, and moves on to the next attempt when a ResultingException is
 * thrown. GetTriangles then trims the tree: it drops triangles that touch the corners, then
 * flood-fills from the given lines, removing triangles whose centroid lies outside them.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.ExceptionsNS;
using ResultingSurfaceIoC.Services;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ITriangle
{
    public IList<ITriangle> CreateTrianglesAtPoint(EnvPoint x)
    {
        // Picks the border closest to x, measured after the border is moved by Transform. x is
        // therefore expected in that transformed space.
        var border = this.FindNearestBorder(x);
        // The apex is the first vertex that matches neither end of that border within
        // GlobalTolerance. If every vertex matches an end, no apex exists and an empty list is
        // returned.
        var apex = Points.FirstOrDefault(point => !(point.AreCoincident(border.StartPoint, GlobalTolerance.Value) || point.AreCoincident(border.EndPoint, GlobalTolerance.Value)));
        // Joins the apex to x through each end of the border. A new triangle is dropped when any
        // two of its vertices coincide, for example when x lies on a border end. So zero, one or
        // two triangles come back.
        return apex == null ? new List<ITriangle>() : (from triangle in new List<ITriangle>
            {
                new SurfaceTriangle(new List<EnvPoint>
                {
                    apex,
                    border.StartPoint,
                    x
                }),
                new SurfaceTriangle(new List<EnvPoint>
                {
                    apex,
                    border.EndPoint,
                    x
                })
            }
            where !triangle.Points[0].AreCoincident(triangle.Points[1], GlobalTolerance.Value) && !triangle.Points[0].AreCoincident(triangle.Points[2], GlobalTolerance.Value) && !triangle.Points[1].AreCoincident(triangle.Points[2], GlobalTolerance.Value)
            select triangle).ToList<ITriangle>();
    }

    public bool IsSlive(double maxLength)
    {
        // The triangle counts as a sliver if any of three tests passes: a border fails the
        // maxLength checks, a vertex lies within maxLength of some border, or two adjacent borders
        // are almost parallel.
        return Borders.Any(border => border.IsEqual(maxLength) || border.IsPointInside(maxLength)) || Points.Any(point => Borders.Any(border => border.IsPointInside(point, maxLength))) || this.HasParallelBorders();
    }

    public IList<EnvPoint> GetCheckPoints()
    {
        // Returns the center followed by the midpoint between the center and each vertex. With
        // three vertices that gives four points. For example, center (0,0,0) and vertex (2,0,0)
        // give (1,0,0).
        List<EnvPoint> checkPoints = new List<EnvPoint> { Center };
        foreach (var point in Points)
        {
            checkPoints.Add(0.5 * (point + Center));
        }

        return checkPoints;
    }

    public ITriangle CreateFlatTriangles()
    {
        // Drops every vertex onto height 0 and keeps X and Y unchanged.
        return new SurfaceTriangle(Points.Select(point => new EnvPoint(point.X, point.Y, 0.0)).ToList());
    }

    public bool IsPointInsideCircle(EnvPoint point)
    {
        Circumcircle circle = this.GetCircumCircle();
        // The comparison is strict, so a point lying exactly on the circumcircle counts as
        // outside. Both calls reuse the circle cached by GetCircumCircle.
        return this.GetCircumCircle().GetCenter().DistanceTo(point) < circle.GetRadius();
    }

    public IList<ITriangle> SplitByBigestBorder()
    {
        // Sorts ascending and takes the last item, so this is the longest side. The stable sort
        // means that among equal lengths, the last one in Borders wins.
        IRevitLine longestBorder = Borders.OrderBy(border => border.Length).Last<IRevitLine>();
        EnvPoint middle = 0.5 * (longestBorder.GetEndPoint(0) + longestBorder.GetEndPoint(1));
        // The opposite vertex is the one that is not an end of the longest side. It is matched
        // with list Contains, so the match relies on EnvPoint equality, not on GlobalTolerance.
        EnvPoint opposite = this.FindPointOnBorder(longestBorder);
        // Halves the triangle along the median to the longest side's midpoint. Degenerate halves
        // are filtered out in the same way as in CreateTrianglesAtPoint.
        return (from triangle in new List<ITriangle>
            {
                new SurfaceTriangle(new List<EnvPoint>
                {
                    opposite,
                    longestBorder.GetEndPoint(0),
                    middle
                }),
                new SurfaceTriangle(new List<EnvPoint>
                {
                    opposite,
                    longestBorder.GetEndPoint(1),
                    middle
                })
            }
            where !triangle.Points[0].AreCoincident(triangle.Points[1], GlobalTolerance.Value) && !triangle.Points[0].AreCoincident(triangle.Points[2], GlobalTolerance.Value) && !triangle.Points[1].AreCoincident(triangle.Points[2], GlobalTolerance.Value)
            select triangle).ToList<ITriangle>();
    }


    public void SetTriangulationPoints(IList<EnvPoint> points)
    {
        // Stores the list as given. RunTriangulation reads it later, so it must be set first.
        triangulationPoints = points;
    }

    public IList<ITriangle> RunTriangulation(TriangulationMode mode)
    {
        // With nothing to insert, the triangle itself is the whole result.
        if (!triangulationPoints.Any())
        {
            return new List<ITriangle>
            {
                this
            };
        }

        triangulationMode = mode;
        borderChecker = new SequenceCounter();
        int iAttempt = 0;
        IList<ITriangle> result;
        while (true)
        {
            try
            {
                // The radius depends on the attempt index, so each retry uses a different radius
                // for the same mode.
                currentRadius = this.ComputeTolerance(iAttempt, mode);
                result = this.BuildTrianglesForRadius(currentRadius);
            }
            catch (ResultingException)
            {
                // Only ResultingException causes a retry; any other exception propagates. Attempts
                // 0 to 4 are tried. The fifth failure makes iAttempt 5 and returns an empty list.
                iAttempt++;
                if (iAttempt == 5)
                {
                    result = new List<ITriangle>();
                    break;
                }

                continue;
            }

            break;
        }

        return result;
    }

    private IList<ITriangle> BuildTrianglesForRadius(double radius)
    {
        // Rebuilds the tree from scratch so that a failed attempt's partial insertions do not leak
        // into the next one.
        this.ResetTriangulationIndex();
        this.InsertUncoveredPoints(radius);
        // Querying with the tree's own bounds returns every stored triangle.
        List<SurfaceTriangle2> triangles = triangleIndex2.Contains(triangleIndex2.getBounds()).ToList();
        return this.CreateTriangles(triangles);
    }

    private void ResetTriangulationIndex()
    {
        // Resetting the counter together with the map and tree keeps all three in step for each
        // attempt.
        borderChecker.Reset();
        lineToTriangles = this.GetLineTriangles();
        triangleIndex2 = this.GetTriangleTree();
    }

    private EnvPoint FindPointOnBorder(IRevitLine border)
    {
        List<EnvPoint> endPoints = Enumerable.Range(0, 2).Select(border.GetEndPoint).ToList();
        return Points.FirstOrDefault(point => !endPoints.Contains(point));
    }

    public bool DoLogging
    {
        get => doLogging;
        set => doLogging = value;
    }

    public bool EqualByReference(ITriangle other)
    {
        // This checks in one direction only: every vertex of this triangle must appear in the
        // other. Matching uses Contains, so it depends on point equality.
        return Points.All(t => other.Points.Contains(t));
    }

    public void AddLine(IRevitLine line, int level)
    {
        // Both ends are inserted before the search for a crossing line, so that search already
        // sees the new points. Both steps use baseTolerance from SetTolerance.
        List<EnvPoint> endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        for (int i = 0; i < endPoints.Count; i++)
        {
            EnvPoint endPoint = endPoints[i];
            this.InsertPoint(endPoint, baseTolerance);
        }

        IRevitLine intersectingLine = this.FindIntersectingLine(line, baseTolerance);
        if (intersectingLine == null)
        {
            return;
        }

        // Subdivision runs only when an existing line crosses the new one. The level is passed
        // through unchanged.
        this.TrySubdivideLine(intersectingLine, level, baseTolerance);
    }


    private void SplitNeighborBorders(IRevitLine line)
    {
        // Draws into Document the triangles whose bounds meet the line's bounds padded by 0.001,
        // their distinct vertices as point geometry, and the line itself.
        Rectangle bounds = boundsCalculator.ComputeBounds(line, 0.001, false);
        var triangles = triangleIndex2.Intersects(bounds).ToList();
        this.AddTrianglesToDocument(triangles);
        // The ToHashSet merges vertices shared by neighbouring triangles, so each point is drawn
        // once, as far as the vertex type's equality allows.
        var points = triangles.SelectMany(triangle => triangle.GetVertices()).ToHashSet()
            .Select(point => Autodesk.Revit.DB.Point.Create(new XYZ(point.X, point.Y, point.Z))).Cast<GeometryObject>()
            .ToList();
        new GeometryHelpers().CreateDirectShape(Document, points);
        var lines = new List<IRevitLine>
        {
            line
        };
        new GeometryHelpers().CreateLineElements(Document, lines, false);
    }

    private void ClearTrianglesInRadius(double radius)
    {
        // Gathers every stored triangle except those with a tiny edge and hands the list to
        // CollectionChecks.AnyItem.
        List<SurfaceTriangle2> triangles = triangleIndex2
            .Contains(triangleIndex2.getBounds()).ToList()
            .Where(triangle => !triangle.HasTinyEdge()).ToList();
        CollectionChecks.AnyItem(triangles);
    }


    /// <summary>The lowest of the triangle's sides (the least mean height of its ends).</summary>
    public IRevitLine BottomLine => Borders.OrderBy(border => border.GetEndPoint(0).Z + border.GetEndPoint(1).Z).First();

    public IList<ITriangle> GetTriangles(RTree<IRevitLine> lines)
    {
        // Corner triangles are removed first. The flood fill then starts only from triangles that
        // remain near the lines.
        this.RemoveBoundaryTriangles();
        this.FloodFillTriangles(lines);
        return CreateTriangles(triangleIndex2.Contains(triangleIndex2.getBounds()).ToList());
    }

    public IList<EnvPoint> IntersectWithVerticalBorder(IVerticalBorder border)
    {
        IRevitLine borderLine =
            this.BuildBorderLine(TransformInversed, border, Transform);
        // Gives an empty result when the vertical border does not meet this triangle at exactly
        // two distinct points, or when those points form a zero-length line.
        if (borderLine == null || borderLine.Direction.IsZeroLength())
        {
            return new List<EnvPoint>();
        }

        // The second line is where this triangle's plane meets the border's plane. The answer is
        // the overlap of the two collinear lines.
        IRevitLine planeLine = this.GetPlaneIntersectionLine(border.Transform, this, border.TransformInversed);
        if (planeLine == null || planeLine.Direction.IsZeroLength())
        {
            return new List<EnvPoint>();
        }

        return this.IntersectCollinearLines(borderLine, planeLine);
    }

    public ExcavationType ExcavationType
    {
        get => excavationType;
        set => excavationType = value;
    }

    public void ClearIntersectionLines()
    {
        intersectionLines = new List<IRevitLine>();
    }

    private IRevitLine BuildBorderLine(EnvTransform fromTransform, IVerticalBorder border, EnvTransform toTransform)
    {
        // Two border lines that meet this triangle at a shared end both yield the same crossing
        // point. The Distinct with MinLineLength merges those, and near-duplicates, before the
        // count is checked.
        List<EnvPoint> points = border.Borders.Select(line => this.IntersectLineInTransform(line, fromTransform, toTransform))
            .Where(point => point != null).ToList<EnvPoint>()
            .Distinct(new PointComparer(GlobalTolerance.MinLineLength)).ToList<EnvPoint>();
        if (points.Count != 2)
        {
            return null;
        }

        return new EnvLine(points[0], points[1]);
    }

    private void FloodFillTriangles(RTree<IRevitLine> lines)
    {
        // Breadth-first search seeded with the triangles near the lines. A seed may appear more
        // than once; the visited set absorbs repeats.
        Queue<SurfaceTriangle2> bfsQueue = new Queue<SurfaceTriangle2>(this.CollectBorderTriangles(lines));
        var visited = new HashSet<SurfaceTriangle2>();
        GeometryHelpers geometryHelpers = new GeometryHelpers();
        while (bfsQueue.Any())
        {
            SurfaceTriangle2 currentItem = bfsQueue.Dequeue();
            if (visited.Contains(currentItem))
            {
                continue;
            }
            // The centroid is the sum of the vertices divided by their count. For example,
            // (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
            EnvPoint weightCenter = currentItem
                .GetVertices()
                .Aggregate((x, y) => x + y) / currentItem.GetVertices().Count;
            bool contains = geometryHelpers.IsPointInsideLines(weightCenter, lines, 3);
            // A triangle whose centroid lies inside the lines is kept, and the fill does not
            // spread past it. It is not marked visited, so it may be dequeued and tested again
            // with the same outcome.
            if (contains)
            {
                continue;
            }
            // Removal from the tree comes before the neighbour search, so the search no longer
            // finds the removed triangle. Its edges are unregistered afterwards.
            this.RemoveFromTree(currentItem);
            foreach (var itm in this.GetAdjacentTriangles(currentItem))
            {
                bfsQueue.Enqueue(itm);
            }

            this.UnregisterEdges(currentItem);
            visited.Add(currentItem);
        }
    }



    private IList<SurfaceTriangle2> CollectBorderTriangles(RTree<IRevitLine> lines)
    {
        // Every line in the R-tree is found by querying with the tree's full bounds, and each line
        // contributes the triangles close to it.
        return lines.Contains(lines.getBounds()).ToList().SelectMany(FindNeighborsInRange).ToList();
    }

    private IEnumerable<SurfaceTriangle2> FindNeighborsInRange(IRevitLine line)
    {
        // Pads the line's bounds by a fixed margin and returns every stored triangle whose bounds
        // meet the padded box.
        Rectangle bounds = boundsCalculator.ComputeBounds(line, 0.016404199475065617, false);
        return triangleIndex2.Intersects(bounds);
    }

    private IList<SurfaceTriangle2> GetAdjacentTriangles(SurfaceTriangle2 triangle)
    {
        // Neighbours are found by bounding-box proximity to each edge, not by shared edges.
        // Triangles touching only at a corner can be included, and the same neighbour can appear
        // once per edge.
        return triangle.GetBoundaryLines().SelectMany(edge => this.FindNeighborsInRange(edge).Where(neighbor => neighbor != triangle)).ToList();
    }

    private IList<SurfaceTriangle2> CollectLineLinkedTriangles()
    {
        // For each line registered to more than one triangle, the first of those triangles is
        // taken, and duplicates are removed.
        return lineToTriangles.Where(pair => pair.Value.Count > 1)
            .Select(pair => pair.Value.First())
            .ToHashSet().ToList();
    }

    private void RemoveBoundaryTriangles()
    {
        List<SurfaceTriangle2> triangles = triangleIndex2
            .Contains(triangleIndex2.getBounds()).Where(ContainsTrianglePoint).ToList();
        foreach (var triangle in triangles)
        {
            this.RemoveFromTree(triangle);
            this.UnregisterEdges(triangle);
        }
    }

    private Circumcircle GetCircumCircle()
    {
        // Built once from the first three vertices and then reused on later calls.
        return circumCircle ?? (circumCircle = new Circumcircle(Points[0], Points[1], Points[2]));
    }


    private bool HasParallelBorders()
    {
        for (int i = 0; i < Borders.Count; i++)
        {
            IRevitLine currentBorder = Borders[i];
            // Compares each border with the next one and wraps from the last back to the first.
            // With three borders the pairs are 0–1, 1–2 and 2–0.
            IRevitLine nextBorder = Borders[i == Borders.Count - 1 ? 0 : i + 1];
            if (currentBorder.Direction.CrossProduct(nextBorder.Direction).GetLength() < 1E-05)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsPointNearBorder(EnvPoint point, double tolerance)
    {
        // Uses the first border whose XY projection covers the point and measures the distance
        // from the point to its projection onto that border.
        return this.FindBorderForPoint(point).Project(point).Item1.DistanceTo(point) < tolerance;
    }

    private IRevitLine FindBorderForPoint(EnvPoint point)
    {
        return Borders.FirstOrDefault(border => border.ContainsInProjectionOnXY(point));
    }

    private IRevitLine FindNearestBorder(EnvPoint point)
    {
        // Each border is transformed before the distance is measured. FirstOrDefault gives null
        // only when there are no borders.
        return Borders.OrderBy(border => border.CreateTransformed(Transform).Distance(point))
            .FirstOrDefault();
    }


    public void SetTolerance(double tolerance)
    {
        baseTolerance = tolerance;
    }

    public void SetTriangulationMode(TriangulationMode mode)
    {
        triangulationMode = mode;
    }

    private bool IsPointWithinBorders(EnvPoint point)
    {
        return this.IsInsidePlane(point) || this.IsOnBorder(point);
    }

    private EnvPoint ProjectOntoNearestBorder(EnvPoint point)
    {
        // Takes the first border whose XY projection covers the point, not the closest one. The
        // point comes back unchanged when no border covers it.
        IRevitLine revitLine = this.Borders.FirstOrDefault(border => border.ContainsInProjectionOnXY(point));
        return revitLine?.Project(point).Item1 ?? point;
    }

    private EnvPoint FindSnapPoint(EnvPoint point)
    {
        // Replaces the point with a vertex that has the same X and Y, if one exists. Otherwise the
        // point is returned as it is.
        return this.Points.FirstOrDefault(corner => corner.IsEqualInProjectionToXOY(point)) ?? point;
    }


    private IRevitLine TransformBorder(IRevitLine line)
    {
        return line.CreateTransformed(this.Transform);
    }

    private EnvPoint SnapPoint(EnvPoint point)
    {
        // Delegates to pointMerger with a fixed search distance of 0.0001.
        return pointMerger.FindNearestPoint(point, 0.0001);
    }

    private EnvPoint TransformPointToLocal(EnvPoint point)
    {
        return this.TransformInversed.OfPoint(point);
    }

    private bool ContainsTrianglePoint(SurfaceTriangle2 triangle)
    {
        // A triangle counts as touching the boundary when any of its vertices is one of the stored
        // corners, matched by Contains.
        return triangle.GetVertices().Any(IsInTrianglePoints);
    }


    private bool IsInTrianglePoints(EnvPoint point)
    {
        return corners.Contains(point);
    }

    /// <summary>Whether the triangle lies flat: its normal runs along the host's Z axis, either way.</summary>
    public bool IsRevitNormalOrtho() => Math.Abs(Math.Abs(TransformInversed.BasisZ.Z) - 1) < GlobalTolerance.EpsilonE6;

    /// <summary>Whether the triangle was marked (SetFlagged) as matched with a triangle of another surface.</summary>
    public bool IsPared => IsFlagged();

    /// <summary>
    /// The point where the border crosses the plane that the inverse transform maps to height 0, or null
    /// when the border stays on one side or runs within the plane.
    /// </summary>
    private IEnumerable<EnvPoint> GetIntersectionPoint(IRevitLine border, EnvTransform transformInversed)
    {
        // Heights are taken in the local frame, where the plane is Z = 0.
        var start = transformInversed.OfPoint(border.StartPoint);
        var end = transformInversed.OfPoint(border.EndPoint);
        // Equal heights, or two heights with the same sign, give a sequence holding a single null.
        // An end lying exactly on the plane has a product of 0, so it passes this check.
        if (Math.Abs(end.Z - start.Z) < GlobalTolerance.EpsilonE6 || start.Z * end.Z > 0)
            return new EnvPoint[] { null };
        // shift is the fraction of the way from the start to the crossing. For start.Z = -1 and
        // end.Z = 3, shift is 0.25. The point is interpolated in the original coordinates, which
        // is valid because an affine map keeps ratios along a line.
        var shift = -start.Z / (end.Z - start.Z);
        return new[] { border.StartPoint + (border.EndPoint - border.StartPoint) * shift };
    }
}
