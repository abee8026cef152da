/*
 * Converts Revit meshes to g3 meshes, extracts boundary curve loops from a topography surface, and
 * deletes small triangles from a g3 mesh. Boundary extraction gathers the edges of each triangle
 * in parallel and groups equal edges. It then keeps the groups that IsBoundaryGroup accepts and
 * hands one edge per group to BuildCurveLoops.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using Mesh = Autodesk.Revit.DB.Mesh;

/// <summary>
/// 网格与地形的转换扩展
/// </summary>
internal static partial class MeshConversionExtensions
{
    /// <summary>
    /// 提取地形表面的边界曲线环
    /// </summary>
    public static List<CurveLoop> ToCurveLoops(this TopographySurface topography)
    {
        Mesh mesh = DirectShapeGeometry.GetTopographyMesh(topography);
        ConcurrentBag<UndirectedEdge> collectedEdges = new ConcurrentBag<UndirectedEdge>();
        // ConcurrentBag lets the parallel loop add edges from many threads. Its enumeration order
        // is unspecified, so the order in which edges reach later steps can vary between runs.
        Parallel.For(0, mesh.NumTriangles, index => CollectTriangleEdges(mesh, index, collectedEdges));

        List<UndirectedEdge> allEdges = collectedEdges.ToList();
        // GroupBy uses UndirectedEdge's default equality, so equal edges from neighbouring
        // triangles land in one group. After AsParallel the result order is not preserved.
        List<UndirectedEdge> boundaryEdges = allEdges
            .GroupBy(edge => edge)
            .AsParallel()
            .Where(IsBoundaryGroup)
            .Select(group => group.First())
            .ToList();

        List<CurveLoop> loops = BuildCurveLoops(boundaryEdges).ToList();
        return loops;
    }

    public static DMesh3 ToDMesh3(this Mesh mesh)
    {
        IList<Vector3d> vertices = GetVertices(mesh);
        IList<Index3i> triangles = GetTriangles(mesh);
        // The vertex list keeps Revit's vertex order, so the triangle indices read from get_Index
        // point into it directly. No normals or colors are passed.
        DMesh3 result = DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(vertices, triangles, null, null);
        return result;
    }

    private static IList<Vector3d> GetVertices(Mesh mesh)
    {
        return mesh.Vertices.Select(vertex => vertex.ToVector3d()).ToList();
    }

    private static IList<Index3i> GetTriangles(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(index => mesh.get_Triangle(index))
            .Select(triangle => triangle.ToIndex3i())
            .ToList();
    }

    public static Index3i ToIndex3i(this MeshTriangle triangle)
    {
        List<uint> indices = Enumerable.Range(0, 3).Select<int, uint>(triangle.get_Index).ToList();
        return new Index3i((int)indices[0], (int)indices[1], (int)indices[2]);
    }

    public static Vector3d ToVector3d(this XYZ point)
    {
        return new Vector3d(point.X, point.Y, point.Z);
    }

    public static XYZ ToXYZ(this Vector3d vector)
    {
        return new XYZ(vector.x, vector.y, vector.z);
    }

    /// <summary>
    /// 删除面积不大于阈值的三角形
    /// </summary>
    public static void RemoveSmallTriangles(this DMesh3 mesh, double? minArea)
    {
        if (!minArea.HasValue)
        {
            minArea = AlignmentCreator.Geometry.GeometrySettings.MinTriangleArea;
        }

        // Ids are gathered first so that no triangle is removed while TriangleIndices is still
        // being enumerated. An area equal to the threshold counts as small, so zero-area triangles
        // are always removed.
        List<int> smallTriangles = new List<int>();
        foreach (int triangleId in mesh.TriangleIndices())
        {
            double area = mesh.GetTriArea(triangleId);
            if (area <= minArea.Value)
            {
                smallTriangles.Add(triangleId);
            }
        }

        foreach (int triangleId in smallTriangles)
        {
            // The g3 flags remove vertices left without triangles and do not enforce a manifold
            // result.
            mesh.RemoveTriangle(triangleId, true, false);
        }
    }
}
