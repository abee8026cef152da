/*
 * Finds where a curve crosses the edges of a topography's triangle mesh in plan, returned as
 * sorted normalized parameters along the curve. MeasureCurve checks the surface and stores it in
 * _topography for the mesh lookup. It then flattens the input curve and every triangle edge to Z =
 * 0 by tessellating them and fitting a Hermite spline. The flattened edges go into an R-tree, and
 * only those whose bounds meet the curve's bounds are intersected with it. Each hit is projected
 * back onto the curve, and an invalid surface or a curve that cannot be flattened gives an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyCurveIntersector : ICurveLengthCalculator
{
    private readonly IRTreeXYZComparer _xyzComparer;
    private readonly IRectangleIndexer _faceBounds;
    private TopographySurface _topography;

    public TopographyCurveIntersector(
        IRTreeXYZComparer xyzComparer,
        IRectangleIndexer faceBounds)
    {
        _xyzComparer = xyzComparer;
        _faceBounds = faceBounds;
    }

    public IList<double> MeasureCurve(
        TopographySurface topography,
        Curve curve)
    {
        if (!IsValid(topography))
            return new List<double>();

        _topography = topography;

        var flattenedCurve = Flatten(curve);
        if (flattenedCurve == null)
            return new List<double>();

        var otherCurves = GetCurves();
        var intersectedCurves = GetIntersectedCurves(otherCurves);

        return GetIntersectionParameters(
            flattenedCurve,
            intersectedCurves);
    }

    private bool IsValid(
        TopographySurface topography)
    {
        // Null, deleted or id-less surfaces are rejected before any geometry is read.
        return topography != null
            && topography.IsValidObject
            && !topography.Id.Equals(ElementId.InvalidElementId);
    }

    private IList<Curve> GetIntersectedCurves(
        IList<Curve> curves)
    {
        return curves
            .Select(Flatten)
            .Where(curve => curve != null)
            .ToList();
    }

    private Curve Flatten(
        Curve curve)
    {
        var points = curve.Tessellate().ToList();
        // With fewer than two points left after merging those closer than 0.0032808398950131233,
        // no spline can be fitted, so null is returned.
        var distinctedPoints = _xyzComparer.InitialiseAndDistinct(points, 0.0032808398950131233, true);

        if (distinctedPoints.Count < 2)
            return null;

        // The spline is fitted through all tessellated points with Z set to 0, not through the
        // merged set.
        var flattenedPoints = points
            .Select(Flatten)
            .ToList();

        return HermiteSpline.Create(flattenedPoints, false);
    }

    private XYZ Flatten(
        XYZ point)
    {
        return new XYZ(point.X, point.Y, 0);
    }

    private IList<Curve> GetCurves()
    {
        var mesh = GetTopographyMesh();

        // Edges are built per triangle, so an edge shared by two triangles is listed twice, and a
        // crossing there can give two equal parameters.
        return Enumerable
            .Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetCurves)
            .ToList();
    }

    private IEnumerable<Curve> GetCurves(
        MeshTriangle triangle)
    {
        var points = Enumerable
            .Range(0, 3)
            .Select<int, XYZ>(triangle.get_Vertex)
            .ToList();

        // Joins vertices 0-1, 1-2 and 2-0, then drops edges shorter than 0.0032808398950131233.
        return points
            .Select((x, count) => Line.CreateBound(x, points[count == 2 ? 0 : count + 1]))
            .Where(line => line.Length >= 0.0032808398950131233)
            .ToList();
    }

    private Mesh GetTopographyMesh()
    {
        return _topography
            .get_Geometry(new Options())
            .FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private IList<double> GetIntersectionParameters(
        Curve curve,
        IList<Curve> curves)
    {
        var curveTree = new RTree.RTree<Curve>();

        foreach (var otherCurve in curves)
        {
            var otherBounds = _faceBounds.ComputeBounds(otherCurve);
            curveTree.Add(otherBounds, otherCurve);
        }

        var sourceBounds = _faceBounds.ComputeBounds(curve);
        // Edges whose boxes intersect or lie inside the curve's box are gathered; Union removes
        // entries found by both queries.
        var intersecteds = curveTree
            .Intersects(sourceBounds)
            .Union(curveTree.Contains(sourceBounds))
            .ToList();
        var normalizedParameters = new List<double>();

        foreach (var intersection in intersecteds)
        {
            var intersectionResult = curve.Intersect(intersection, out var intersectionResults);
            // Only Overlap with a result array gives crossing points.
            if (!intersectionResult.Equals(SetComparisonResult.Overlap) || intersectionResults == null)
                continue;

            for (var i = 0; i < intersectionResults.Size; i++)
            {
                var xyz = intersectionResults[i].XYZPoint;
                // Each crossing point is projected onto the curve to get its raw parameter, which
                // is then normalized so the curve's start maps to 0 and its end to 1.
                var t = curve.Project(xyz).Parameter;
                var normalizedT = curve.ComputeNormalizedParameter(t);
                normalizedParameters.Add(normalizedT);
            }
        }

        // Parameters from all edges are merged and sorted ascending, so they follow the curve from
        // its start.
        return normalizedParameters
            .OrderBy(t => t)
            .ToList();
    }
}
