/*
 * Finds where a path curve crosses the edges of a topography surface's triangulated mesh, measured
 * in plan. The path and every triangle edge are tessellated, de-duplicated within a small
 * tolerance, flattened to Z = 0 and rebuilt as splines. An R-tree then narrows the edges down by
 * bounding box before exact intersection. Each crossing comes back as a normalized parameter on
 * the path, sorted ascending. The surface is kept in a field between the public call and GetMesh,
 * so the instance carries state across calls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlopePathLineIntersector : ISlopePathLineIntersector
{
    /// <summary>
    /// Tolerance passed to point de-duplication; a curve left with fewer than two distinct points
    /// after it is discarded.
    /// </summary>
    private const double MinimumCurveLength = 0.0032808398950131233;

    private readonly IRTreeXYZComparer _rTreeXYZComparer;
    private readonly ISpatialIndexer _rTreeCurveToRectangleConverter;
    private TopographySurface _topographySurface;
    
    public SlopePathLineIntersector(IRTreeXYZComparer rTreeXYZComparer, ISpatialIndexer rTreeCurveToRectangleConverter)
    {
        _rTreeXYZComparer = rTreeXYZComparer;
        _rTreeCurveToRectangleConverter = rTreeCurveToRectangleConverter;
    }

    /// <summary>
    /// An invalid surface, or a path that collapses to fewer than two distinct points, yields a
    /// single 0 rather than an empty list.
    /// </summary>
    public IList<double> GetIntersectionPoints(TopographySurface topographySurface, Curve pathCurve)
    {
        if(!ValidateElement(topographySurface))
            return new List<double> { 0 };


        _topographySurface = topographySurface;
        var projectedPathCurve = GetProjectedPathCurve(pathCurve);
        if(projectedPathCurve == null)
            return new List<double> { 0 };

        var projectedMeshCurves = GetProjectedMeshCurves();
        var projectedMeshCurvesWithoutExtremities = GetProjectedMeshCurvesWithoutExtremities(projectedMeshCurves);


        return GetIntersectionParameters(projectedPathCurve, projectedMeshCurvesWithoutExtremities);
    }

    private bool ValidateElement(TopographySurface topographySurface)
    {
        return topographySurface != null && topographySurface.IsValidObject && 
            !topographySurface.Id.Equals(ElementId.InvalidElementId);
    }

    /// <summary>
    /// Each triangle edge goes through the same flattening as the path, so edges whose points merge
    /// within the tolerance are dropped; an edge shared by two triangles is kept once for each
    /// triangle.
    /// </summary>
    private IList<Curve> GetProjectedMeshCurvesWithoutExtremities(IList<Curve> projectedMeshCurves)
    {
        return projectedMeshCurves
            .Select(GetProjectedPathCurve)
            .Where(c => c != null)
            .ToList();
    }

    private XYZ FlattenXYZ(XYZ point)
    {
        return new XYZ(point.X, point.Y, 0);
    }


    private IList<Curve> GetProjectedMeshCurves()
    {
        var mesh = GetMesh();
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetProjectedMeshCurves)
            .ToList();
    }

    private IEnumerable<Curve> GetProjectedMeshCurves(MeshTriangle meshTriangle)
    {
        var vertices = Enumerable.Range(0, 3)
            .Select(meshTriangle.get_Vertex)
            .ToList();
        // Edge t joins vertex t to vertex (t + 1) mod 3, giving edges 0-1, 1-2 and 2-0.
        return Enumerable.Range(0, vertices.Count)
            .Select(t => Line.CreateBound(vertices[t], vertices[(t + 1) % vertices.Count]))
            .Where(l => l != null)
            .ToList();
    }

    private Mesh GetMesh()
    {
        return _topographySurface.get_Geometry(new Options())
             .FirstOrDefault(o => o is Mesh) as Mesh;
    }

    private IList<double> GetIntersectionParameters(Curve pathCurve, IList<Curve> projectedMeshCurves)
    {
        var rTree = new RTree<Curve>();
        projectedMeshCurves.ToList().ForEach(meshCurve =>
        {
            var meshCurveRTreeRectangle = _rTreeCurveToRectangleConverter.CreateBounds(meshCurve, default(double?));
            rTree.Add(meshCurveRTreeRectangle, meshCurve);
        });



        // Candidates from both Intersects and Contains are merged, and Union removes any curve
        // returned by both.
        var pathRTreeRectangle = _rTreeCurveToRectangleConverter.CreateBounds(pathCurve, default(double?));
        var intersectingMeshCurves = rTree.Intersects(pathRTreeRectangle)
            .Union(rTree.Contains(pathRTreeRectangle)).ToList();

        var parameters = new List<double>();
        foreach (var meshCurve in intersectingMeshCurves)
        {
            var intersecionPoints = CurveIntersectionExtensions.IntersectCurves(pathCurve, meshCurve);
            if(intersecionPoints.Any())
            {
                foreach (var xYZ in intersecionPoints)
                {
                    // Each crossing is projected back onto the flattened path and normalized so
                    // that 0 is its start and 1 its end; a crossing halfway through the parameter
                    // range yields 0.5.
                    var parameter = pathCurve.Project(xYZ).Parameter;
                    var normalisedParameter = pathCurve.ComputeNormalizedParameter(parameter);
                    parameters.Add(normalisedParameter);
                }
            }
        }

        return parameters.OrderBy(p => p).ToList();
    }



    private Curve GetProjectedPathCurve(Curve pathCurve)
    {
        var tessellatedNodes = pathCurve.Tessellate().ToList();
        var filteredNodes = _rTreeXYZComparer.InitialiseAndDistinct(tessellatedNodes, MinimumCurveLength, true);
        if(filteredNodes.Count < 2)
            return null;
        // De-duplication runs on the 3D points and Z is dropped afterwards; the false argument
        // builds an open, non-periodic spline.
        return HermiteSpline.Create(filteredNodes.Select(FlattenXYZ).ToList(), false);
    }
}
