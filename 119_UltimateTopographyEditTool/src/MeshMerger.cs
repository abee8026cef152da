/*
 * Merges several Revit meshes into one by welding vertices that lie close together. All vertices
 * are first loaded into the shared comparer. That must happen before triangles are read, because
 * each triangle corner is then snapped to the nearest stored point within 0.001, and the rebuilt
 * faces are handed to the mesh builder.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class MeshMerger : IMeshMerger
{
    private readonly IRTreeXYZComparer _rTreeXYZComparer;
    private readonly IMeshBuilder _meshBuilder;

    public MeshMerger(IRTreeXYZComparer comparer, IMeshBuilder meshBuilder)
    {
        _rTreeXYZComparer = comparer;
        _meshBuilder = meshBuilder;
    }

    public Autodesk.Revit.DB.Mesh MergeMeshes(IList<Autodesk.Revit.DB.Mesh> meshes)
    {
        // A single mesh is returned as it is, without snapping, so its vertices stay unwelded.
        if (meshes.Count == 1)
        {
            return meshes.FirstOrDefault();
        }
        var points = GetPoints(meshes);
        InitialiseRTree(points);
        var triangles = GetTriangles(meshes);
        return GetMesh(triangles);
    }

    private Autodesk.Revit.DB.Mesh GetMesh(IList<Autodesk.Revit.DB.TessellatedFace> cleanedTriangles)
    {
        return _meshBuilder.BuildMesh(cleanedTriangles);
    }

    private IList<Autodesk.Revit.DB.TessellatedFace> GetTriangles(IList<Autodesk.Revit.DB.Mesh> meshes)
    {
        return meshes.SelectMany(GetTriangles).ToList();
    }

    private IEnumerable<Autodesk.Revit.DB.TessellatedFace> GetTriangles(Autodesk.Revit.DB.Mesh m)
    {
        // The list is built eagerly, so all snapping for a mesh runs here, while the comparer
        // holds the points loaded by InitialiseRTree.
        return Enumerable.Range(0, m.NumTriangles)
           .Select(m.get_Triangle)
           .Select(GetTriangle)
           .Where(x => x != null)
           .ToList();
    }

    private Autodesk.Revit.DB.TessellatedFace GetTriangle(Autodesk.Revit.DB.MeshTriangle t)
    {
        var points = Enumerable.Range(0, 3).Select(t.get_Vertex)
            .Select(GetNearestPoint).Distinct().ToList();
        // Snapping can pull two corners of a thin triangle onto one stored point; Distinct then
        // leaves fewer than three points, and the collapsed face is dropped rather than built.
        if (points.Count != 3)
        {
            return null;
        }

        return new Autodesk.Revit.DB.TessellatedFace(points, Autodesk.Revit.DB.ElementId.InvalidElementId);
    }

    private void InitialiseRTree(IList<Autodesk.Revit.DB.XYZ> points)
    {
        _rTreeXYZComparer.InitialiseAndDistinct(points, 1E-05, false);
    }

    private IList<Autodesk.Revit.DB.XYZ> GetPoints(IList<Autodesk.Revit.DB.Mesh> meshes)
    {
        return meshes.SelectMany(x => x.Vertices).ToList();
    }

    private Autodesk.Revit.DB.XYZ GetNearestPoint(Autodesk.Revit.DB.XYZ p)
    {
        return _rTreeXYZComparer.Nearest(p, 0.001);
    }
}
