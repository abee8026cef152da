/*
 * Finds where a curve crosses the edges of a topography surface's triangle mesh in plan and
 * returns the crossings as normalized parameters along the curve, in ascending order. The query
 * curve and every triangle edge are tessellated, flattened to Z = 0 and rebuilt as Hermite
 * splines. The edges are indexed in an R-tree by their bounds, so only edges near the query curve
 * get an exact Intersect test. An invalid surface or a degenerate query curve yields a single 0
 * instead of crossings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SlopeIntersector : ISlopePathLineIntersector
{
    private readonly IRTreeXYZComparer _rTreeXYZComparer;
    private readonly IRectangleIndexer _slopePathLineIntersectionHelper;

    private TopographySurface _topographySurface;

    public SlopeIntersector(IRTreeXYZComparer rTreeXYZComparer, IRectangleIndexer slopePathLineIntersectionHelper)
    {
        _rTreeXYZComparer = rTreeXYZComparer;
        _slopePathLineIntersectionHelper = slopePathLineIntersectionHelper;
    }

    public IList<double> GetIntersectionPoints(TopographySurface topographySurface, Curve curve)
    {
        // Returning a list holding 0 rather than an empty list gives callers one parameter at the
        // curve's start.
        if (IsTopographySurfaceNullForIntersector(topographySurface))
        {
            return new List<double> { 0 };
        }

        // GetMesh reads the surface from this field, so it must be set before GetTriangleLines
        // runs.
        _topographySurface = topographySurface;

        var line = ConvertCurveTo2DCurve(curve);

        if (line == null)
        {
            return new List<double> { 0 };
        }

        var triangleLines = GetTriangleLines();
        // Flattens each edge to plan and drops edges too short to survive. An edge shared by two
        // triangles stays as two separate curves.
        var distinctedTriangleLines = GetDistinctedTriangleLines(triangleLines);

        return GetIntersectionPoints(line, distinctedTriangleLines);
    }

    private bool IsTopographySurfaceNullForIntersector(TopographySurface topographySurface)
    {
        return topographySurface == null || !topographySurface.IsValidObject || topographySurface.Id.Equals(ElementId.InvalidElementId);
    }

    private IList<Curve> GetDistinctedTriangleLines(IList<Curve> triangleLines)
    {
        return triangleLines.Select(ConvertCurveTo2DCurve).Where(x => x != null).ToList();
    }

    private Curve ConvertCurveTo2DCurve(Curve curve)
    {
        var points = curve.Tessellate().ToList();
        // The tolerance is 1/304.8 foot, one millimetre in Revit's internal feet. A curve whose
        // tessellated points all fall within it leaves fewer than two distinct points and is
        // discarded as null.
        var distinctedPoints = _rTreeXYZComparer.InitialiseAndDistinct(points, 1 / 304.8, true);

        if (distinctedPoints.Count < 2)
        {
            return null;
        }

        // Dropping Z makes the test purely planar, so a crossing counts whatever the heights of
        // the curve and the mesh edge.
        var curvePoints = points.Select(Convert2D).ToList();

        return HermiteSpline.Create(curvePoints, false);
    }

    private XYZ Convert2D(XYZ z)
    {
        return new XYZ(z.X, z.Y, 0);
    }

    private IList<Curve> GetTriangleLines()
    {
        var mesh = GetMesh();

        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetTriangleLines)
            .ToList();
    }

    private IEnumerable<Curve> GetTriangleLines(MeshTriangle triangle)
    {
        var listOfCurves = new TriangleVertices()
        {
            Vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList(),
        };

        // CreateLine is given each vertex in turn, and any vertex for which it returns null
        // contributes no edge.
        return listOfCurves.Vertices.Select(listOfCurves.CreateLine)
            .Where(x => x != null)
            .ToList();
    }

    private Mesh GetMesh()
    {
        var slabGeometry = _topographySurface.get_Geometry(new Options());

        // Reads the geometry with default Options and uses only the first Mesh found, or null if
        // there is none.
        return slabGeometry.FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private IList<double> GetIntersectionPoints(Curve curve, IList<Curve> listCurves)
    {
        var rTree = new RTree.RTree<Curve>();

        foreach (var cc in listCurves)
        {
            var rectangle = _slopePathLineIntersectionHelper.ComputeBounds(cc);
            rTree.Add(rectangle, cc);
        }

        var rectangle2D = _slopePathLineIntersectionHelper.ComputeBounds(curve);
        // Candidates are the edges found by either R-tree query on the query curve's bounds, and
        // Union keeps each edge object once.
        var pp1 = rTree.Intersects(rectangle2D).Union(rTree.Contains(rectangle2D)).ToList();

        var xyzs = new List<double>();

        foreach (var curveFrom2D in pp1)
        {
            IntersectionResultArray results;
            // Only an Overlap result is read for points here; all other comparison results, or a
            // null result array, skip the edge.
            if (!curve.Intersect(curveFrom2D, out results).Equals(SetComparisonResult.Overlap) ||
                results == null)
            {
                continue;
            }

            for (int y = 0; y < results.Size; y++)
            {
                var resultPoint = results[y].XYZPoint;
                // Each hit is projected back onto the query curve, and its raw parameter is mapped
                // to the 0 to 1 range, e.g. a hit at the parameter midway between the curve's ends
                // gives 0.5.
                var projectionOnLine = curve.Project(resultPoint);
                var parameter = projectionOnLine.Parameter;

                var normalizedParameter = curve.ComputeNormalizedParameter(parameter);
                xyzs.Add(normalizedParameter);
            }
        }

        // Sorted ascending so that callers receive the crossings in order from the curve's start.
        return xyzs.OrderBy(X => X).ToList();
    }

    private sealed partial class TriangleVertices
    {
        public List<XYZ> Vertices;
    }
}
