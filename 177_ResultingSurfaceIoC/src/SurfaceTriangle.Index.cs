#nullable enable
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The triangle's inner mesh, kept two ways: its small triangles in the box index, and for each edge the triangles on
/// it; a triangle goes in and out of both at once.
/// </summary>
internal sealed partial class SurfaceTriangle
{
    private void AddTriangleInTree(SurfaceTriangle2 triangle) => triangleIndex2!.Add(triangle.GetBounds(), triangle);

    private void RemoveTriangleInTree(SurfaceTriangle2 triangle) => triangleIndex2!.Delete(triangle.GetBounds(), triangle);

    private void AddTriangleInTrianglePerLine(SurfaceTriangle2 triangle)
    {
        foreach (var line in triangle.GetBoundaryLines())
        {
            if (!lineToTriangles!.TryGetValue(line, out var triangles))
                lineToTriangles[line] = triangles = new HashSet<SurfaceTriangle2>();
            triangles.Add(triangle);
        }
    }

    private void RemoveTriangleInTrianglePerLine(SurfaceTriangle2 triangle)
    {
        foreach (var line in triangle.GetBoundaryLines())
        {
            if (!lineToTriangles!.TryGetValue(line, out var triangles))
                continue;
            triangles.Remove(triangle);
            if (!triangles.Any())
                lineToTriangles.Remove(line);
        }
    }

    /// <summary>The edge of the mesh that the point lies on (not at its ends), within the tolerance; null when none.</summary>
    private IRevitLine? GetLineForPointSplit(EnvPoint point, double tolerance)
    {
        var window = boundsCalculator!.ComputeBounds(point, tolerance, false);
        return triangleIndex2!.Intersects(window)
            .SelectMany(triangle => triangle.GetBoundaryLines())
            .FirstOrDefault(line => IsPointOnLine(line, point) && line.Distance(point) < tolerance);
    }

    /// <summary>The two halves of the edge at the point.</summary>
    private IList<IRevitLine> FindLinesAtPoint(IRevitLine line, EnvPoint point) =>
        new List<IRevitLine> { new EnvLine(line.StartPoint, point), new EnvLine(point, line.EndPoint) };
}
