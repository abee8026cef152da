/*
 * Merges several meshes into one by snapping their triangle corners to a shared point set and
 * rebuilding the triangles as a single mesh. All vertices are first handed to the comparer, whose
 * Nearest lookup then replaces each triangle corner; triangles that lose a corner in that snapping
 * are dropped, and the remaining faces go to IMeshCreationUtils. A single input mesh is returned
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS;

internal class MeshSewer : IMeshSewer
{
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IMeshCreationUtils _meshCreationUtils;

    public MeshSewer(IRTreeXYZComparer rTreeXyzComparer, IMeshCreationUtils meshCreationUtils)
    {
        _rTreeXyzComparer = rTreeXyzComparer;
        _meshCreationUtils = meshCreationUtils;
    }

    /// <inheritdoc />
    public Mesh Sew(IList<Mesh> meshes)
    {
        // Only a count of exactly one skips the rebuild; an empty list still goes through it.
        if (meshes.Count == 1)
        {
            return meshes.FirstOrDefault();
        }

        var points = CollectPoints(meshes);
        // Must run before CollectTessellatedFaces, which queries Nearest on the comparer
        // initialised here.
        DistinctPoints(points);
        var tessellatedFaces = CollectTessellatedFaces(meshes);
        var result = CreateMesh(tessellatedFaces);
        return result;
    }

    private Mesh CreateMesh(IList<TessellatedFace> tessellatedFaces)
    {
        return _meshCreationUtils.Create(tessellatedFaces);
    }

    private IList<TessellatedFace> CollectTessellatedFaces(IList<Mesh> meshes)
    {
        return meshes.SelectMany(CollectFacesFromMesh).ToList();
    }

    private IEnumerable<TessellatedFace> CollectFacesFromMesh(Mesh mesh)
    {
        var result = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(GetFaceFromTriangle)
            .Where(x => x != null)
            .ToList();

        return result;
    }

    private TessellatedFace? GetFaceFromTriangle(MeshTriangle meshTriangle)
    {
        var verts = Enumerable.Range(0, 3)
            .Select(meshTriangle.get_Vertex)
            .Select(s => _rTreeXyzComparer.Nearest(s))
            .Distinct()
            .ToList();

        // Two corners snapped to equal points make a degenerate triangle, so it yields null and
        // CollectFacesFromMesh filters it out.
        if (verts.Count != 3)
        {
            return null;
        }

        var tessellatedFace = new TessellatedFace(verts, ElementId.InvalidElementId);

        return tessellatedFace;
    }

    private void DistinctPoints(IList<XYZ> points)
    {
        _rTreeXyzComparer.InitialiseAndDistinct(points);
    }

    private IList<XYZ> CollectPoints(IList<Mesh> meshes)
    {
        var result = meshes.SelectMany(s => s.Vertices).ToList();

        return result;
    }
}
