using System.Collections.Generic;
using System.Linq;
using g3;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Turns a Delaunay triangulation of cloud points into a mesh, thins that mesh, and cuts it by planes.
/// </summary>
internal static class MeshPlaneSlicer
{
    /// <summary>
    /// The mesh of the triangulation: its points (with their heights) as vertices, its triangles as faces.
    /// </summary>
    public static DMesh3 ToMesh(DelaunayTriangulator delaunator)
    {
        var mesh = new DMesh3();
        foreach (var point in delaunator.GetPoints())
            mesh.AppendVertex(new Vector3d(point.X, point.Y, point.Z));

        var triangles = delaunator.GetTriangles();
        for (var i = 0; i + 2 < triangles.Length; i += 3)
            mesh.AppendTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);

        return mesh;
    }

    /// <summary>
    /// The mesh of the triangulation, its shortest edges collapsed until no more than vertexCount vertices
    /// are left; preserveBoundary keeps the edges on the outline.
    /// </summary>
    public static DMesh3 ReduceMesh(DelaunayTriangulator delaunator, int vertexCount, bool preserveBoundary)
    {
        var reducer = new Reducer(ToMesh(delaunator));
        reducer.PreserveBoundaryShape = preserveBoundary;
        reducer.ReduceToVertexCount(vertexCount);
        return reducer.Mesh;
    }

    /// <summary>
    /// Where the mesh meets the plane: each edge that crosses it gives its crossing point, and each vertex
    /// on it gives itself, once.
    /// </summary>
    public static List<Vector3d> SectionPoints(DMesh3 mesh, Plane3d plane)
    {
        var points = new List<Vector3d>();
        foreach (var edge in mesh.Edges())
        {
            var a = mesh.GetVertex(edge.a);
            var b = mesh.GetVertex(edge.b);
            var da = plane.DistanceTo(a);
            var db = plane.DistanceTo(b);

            if (da == 0)
                points.Add(a);
            if (db == 0)
                points.Add(b);
            if (da * db < 0)
                points.Add(a + (da / (da - db)) * (b - a));
        }

        return points.Distinct().ToList();
    }
}
