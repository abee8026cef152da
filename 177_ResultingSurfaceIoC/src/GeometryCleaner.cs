/*
 * Snaps triangle corners and line endpoints onto a shared point index, so that nearly coincident
 * points become one. Each Refine first hands all points to the ISpatialPointQuery through
 * FindPointsWithin. It then replaces every point by FindNearestPoint within 0.001 and drops points
 * for which nothing is found. The triangle Refine clears the index in a finally block after each
 * call. The line Refine leaves the index in place until Dispose or the next triangle Refine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeshProcessing.Entities;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class GeometryCleaner : ITriangleRefiner, IDisposable
{
    private readonly ISpatialPointQuery pointSnapper;

    public GeometryCleaner(ISpatialPointQuery pointSnapper)
    {
        this.pointSnapper = pointSnapper;
    }

    public IList<ITriangle> Refine(IList<ITriangle> triangles, double tolerance, bool recomputePoints = true)
    {
        try
        {
            // EnvFace triangles are skipped here and are also left out of the returned list.
            var edgePoints = GetTrianglesPoints(triangles, recomputePoints);
            RemoveRedundantPoints(edgePoints, tolerance);
            return RemoveRedundantPoints(triangles, tolerance, recomputePoints).ToList();
        }
        finally
        {
            // Clearing here, even after an exception, keeps this call's points out of later
            // queries.
            pointSnapper.ClearIndex();
        }
    }

    public IList<IRevitLine> Refine(IList<IRevitLine> revitLines)
    {
        var points = GetPointsFromLines(revitLines);
        // The tolerance here is fixed at 0.00001 and does not come from the caller.
        pointSnapper.FindPointsWithin(points, 0.00001, false);
        var uniqueLines = new List<IRevitLine>();
        foreach (var revitLine in revitLines)
        {
            var points1 = Enumerable.Range(0, 2)
                .Select(revitLine.GetEndPoint)
                .Select(SnapPoint)
                .Where(point => point != null).ToList();
            // A line is dropped when either endpoint finds no snapped point. Lines that snap to
            // the same pair of points are each kept.
            if (points1.Count != 2) { continue; }
            uniqueLines.Add(new EnvLine(points1[0], points1[1]));
        }
        return uniqueLines;
    }

    private IList<EnvPoint> GetPointsFromLines(IList<IRevitLine> revitLines)
    {
        return revitLines.SelectMany(line => Enumerable.Range(0, 2).Select(line.GetEndPoint)).ToList();
    }

    private IList<ITriangle> RemoveRedundantPoints(IList<ITriangle> trianglesEdges, double tolerance, bool includeOpen)
    {
        return trianglesEdges
            .Where(t => t is not EnvFace)
            .Select(t => RemoveRedundantPoint(t, tolerance))
            .Where(t => t != null)
            .ToList();
    }

    private ITriangle RemoveRedundantPoint(ITriangle triangle, double tolerance)
    {
        // The HashSet merges corners that snapped to the same point, by EnvPoint equality. A
        // triangle that collapses to a line or a point then has fewer than 3 corners and becomes
        // null, which the caller filters out.
        var points = triangle.Points.Select(SnapPoint).Where(point => point != null).ToHashSet();
        if (points.Count != 3) { return null; }

        return new SurfaceTriangle(points.ToList())
        {
            HostElementId = triangle.HostElementId,
            Type = triangle.Type
        };
    }

    private void RemoveRedundantPoints(IList<EnvPoint> points, double tolerance)
    {
        pointSnapper.FindPointsWithin(points, tolerance, false);
    }
    private IList<EnvPoint> GetTrianglesPoints(IList<ITriangle> triangles, bool recomputePoints = true)
    {
        return triangles
            .Where(t => t is not EnvFace)
            .SelectMany(t => t.Points)
            .Where(point => point != null)
            .ToList();
    }

    public void Dispose()
    {
        pointSnapper.ClearIndex();
    }

    private EnvPoint SnapPoint(EnvPoint point)
    {
        // The snap radius is 0.001 whatever tolerance Refine received.
        return pointSnapper.FindNearestPoint(point, 0.001);
    }
}
