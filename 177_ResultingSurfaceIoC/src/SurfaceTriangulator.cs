/*
 * Re-triangulates one triangle whose borders are crossed at known points. BuildTriangles splits
 * each crossed border at its points and passes all resulting segments to the triangulator in
 * accurate mode. It then swaps the point copies made during splitting back to the original
 * intersection point objects. The document reaches the triangulator through the _doc field, which
 * BuildTriangles sets first on each call. When triangulation yields nothing, the input triangle is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceTriangulator : ITriangleBuilder
{
    private readonly ISpatialPointQuery _spatialPointQuery;
    private readonly ITriangulator _triangulator;
    private Autodesk.Revit.DB.Document _doc;

    public SurfaceTriangulator(
        ISpatialPointQuery spatialPointQuery,
        ITriangulator triangulator)
    {
        _spatialPointQuery = spatialPointQuery;
        _triangulator = triangulator;
    }

    public IList<ITriangle> BuildTriangles(Autodesk.Revit.DB.Document doc, KeyValuePair<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> triangleBorderIntersection)
    {
        SetDocument(doc);
        ITriangle triangle = triangleBorderIntersection.Key;
        (IList<IRevitLine> triangleSides, Dictionary<EnvPoint, EnvPoint> newIntersectionPointsWithPrev) triangleShapesWithNewIntersectionPoints = SplitBorderWithIntersectionPointsBorder(triangle, triangleBorderIntersection.Value);
        IList<ITriangle> createdTriangles = TriangulationWithIntersectionPoints(triangleShapesWithNewIntersectionPoints.triangleSides);
        if (!createdTriangles.Any())
        {
            return new List<ITriangle>() {triangle};
        }
        return TrianglesWithOldIntersectionPoints(createdTriangles, triangleShapesWithNewIntersectionPoints.newIntersectionPointsWithPrev);
    }

    private void SetDocument(Autodesk.Revit.DB.Document doc)
    {
        _doc = doc;
    }

    private (IList<IRevitLine> triangleSides, Dictionary<EnvPoint, EnvPoint> newIntersectionPointsWithPrev) SplitBorderWithIntersectionPointsBorder(ITriangle triangle,
        Dictionary<IRevitLine, List<EnvPoint>> triangleOrderedIntersectionPoints)
    {
        List<IRevitLine> lines = new();
        Dictionary<EnvPoint, EnvPoint> pointsMap = new();
        foreach (IRevitLine line in triangle.Borders)
        {
            // Borders with no intersection entry are kept whole.
            if (!triangleOrderedIntersectionPoints.ContainsKey(line))
            {
                lines.Add(line);
                continue;
            }
            // Each intersection point is copied, and the pairs are ordered by distance from the
            // border's start point so the split points run along the line.
            var lineSplitPoints = triangleOrderedIntersectionPoints[line]
                .Select(x => (prev: x, current: (point: new EnvPoint(x.X, x.Y, x.Z), distance: x.DistanceTo(line.StartPoint))))
                .OrderBy(x => x.current.distance)
                .Select(x => (prev: x.prev, current: x.current.point))
                .ToList();
            foreach ((EnvPoint prev, EnvPoint current) in lineSplitPoints)
            {
                // Dictionary.Add throws if an equal point is already a key, so split points must
                // be distinct across all borders of the triangle.
                pointsMap.Add(current, prev);
            }
            List<EnvPoint> newTrianglePoints = lineSplitPoints.Select(x => x.current).ToList();
            var newShapes = SplitLine(line, newTrianglePoints);
            lines.AddRange(newShapes);
        }
        return (lines, pointsMap);
    }

    private IList<IRevitLine> SplitLine(IRevitLine line, List<EnvPoint> intersectionPoints)
    {
        List<EnvPoint> pointsWithBorderPoints =
            intersectionPoints
                .OrderBy(x => Math.Abs(x.DistanceTo(line.StartPoint)))
                .ToList();
        // The ordered points go through the spatial query with GlobalTolerance.MinLineLength
        // before the border's own end points are added around them.
        List<EnvPoint> filteredPoints = _spatialPointQuery.FindPointsWithin(pointsWithBorderPoints, GlobalTolerance.MinLineLength, false);
        filteredPoints.Insert(0, line.StartPoint);
        filteredPoints.Add(line.EndPoint);
        List<IRevitLine> newBorders = new();
        // Consecutive points become segments: a border with two retained split points yields three
        // EnvLines running from its start to its end.
        for (int i = 0; i < filteredPoints.Count - 1; i++)
        {
            newBorders.Add(new EnvLine(filteredPoints[i], filteredPoints[i + 1]));
        }
        return newBorders;
    }

    private IList<ITriangle> TriangulationWithIntersectionPoints(IList<IRevitLine> triangleBorders)
    {
        return _triangulator.Triangulate(_doc, triangleBorders, TriangulationMode.Accurate);
    }
    
    private IList<ITriangle> TrianglesWithOldIntersectionPoints(IList<ITriangle> triangles, Dictionary<EnvPoint, EnvPoint> newIntersectionPointsWithPrev)
    {
        return triangles
            .Select(x => ConvertPoints(x, newIntersectionPointsWithPrev))
            .Where(x => x.IsValid())
            .ToList();
    }

    private ITriangle ConvertPoints(ITriangle triangle, Dictionary<EnvPoint, EnvPoint> prevPoints)
    {
        // Points found as keys are replaced by their original intersection points, and other
        // points stay as they are; the host element id and type carry over from the triangulated
        // triangle.
        List<EnvPoint> newPoints = triangle.Points.Select(newPoint => prevPoints.TryGetValue(newPoint, out EnvPoint prevPoint) ? prevPoint : newPoint).ToList();
        var newTriangle = new SurfaceTriangle(newPoints)
        {
            HostElementId = triangle.HostElementId,
            Type = triangle.Type
        };

        return newTriangle;
    }
}
