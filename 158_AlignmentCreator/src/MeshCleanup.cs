using System.Linq;
using AlignmentCreator.Geometry;
using g3;

/// <summary>
/// Tidies a mesh after cuts and pokes: triangles whose area is not above the tolerance (by default
/// GeometrySettings.MinTriangleArea) are removed, with the vertices no other triangle uses.
/// </summary>
internal static class MeshCleanup
{
    public static void Apply(DMesh3 mesh, double? minArea)
    {
        if (mesh == null) return;
        double tolerance = minArea ?? GeometrySettings.MinTriangleArea;
        foreach (int tid in mesh.TriangleIndices().ToList())
        {
            Index3i t = mesh.GetTriangle(tid);
            Vector3d a = mesh.GetVertex(t.a), b = mesh.GetVertex(t.b), c = mesh.GetVertex(t.c);
            if ((b - a).Cross(c - a).Length / 2 <= tolerance) mesh.RemoveTriangle(tid, true, false);
        }
    }
}
