using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using g3;

static class FaceMeshReducer
{
    /// <summary>
    ///     Триангулирует грань и сокращает число треугольников вдвое, сохраняя границы
    /// </summary>
    public static List<TessellatedFace> TessellateAndReduce(Face face, double arg)
    {
        #region
        List<DMesh3> dMeshes = new List<DMesh3>
        {
            new DMesh3()
        };
        Autodesk.Revit.DB.Mesh mesh = null;

        // An argument of exactly -1 selects the default Revit triangulation; any other value is
        // passed on as the level of detail.
        bool triangulateArgumentDouble = arg.Equals(-1);

        if (triangulateArgumentDouble)
        {
            mesh = face.Triangulate();
        }
        else
        {
            mesh = face.Triangulate(arg);
        }

        //создание первоначального меша из граней
        DMesh3Builder dmbTerrick = new DMesh3Builder();
        // The builder appends into its active mesh, so the single empty mesh must be registered
        // and made active before any vertex is added.
        dmbTerrick.Meshes.Add(dMeshes[0]);
        dmbTerrick.SetActiveMesh(0);

        //Создание изначального единого по возможности меша
        List<int> vertexIds = new List<int>();
        foreach (XYZ p in mesh.Vertices)
        {
            vertexIds.Add(dmbTerrick.AppendVertex(p.X, p.Y, p.Z));
        }

        for (int a = 0; a < mesh.NumTriangles; a++)
        {
            MeshTriangle revitTriangle = mesh.get_Triangle(a);

            #region
            // Vertices are appended once from the shared Revit vertex list, so triangles that share
            // a corner share the same vertex id.
            int v0 = vertexIds[(int)revitTriangle.get_Index(0)];

            int v1 = vertexIds[(int)revitTriangle.get_Index(1)];

            int v2 = vertexIds[(int)revitTriangle.get_Index(2)];

            dmbTerrick.AppendTriangle(v0, v1, v2);
            #endregion
        }

        //Сокращение полигонов
        dMeshes[0] = dmbTerrick.Meshes.First();
        var dMesh_1 = new DMesh3(dMeshes[0],
            true,
            true,
            true,
            true);
        var dReduce = new Reducer(dMesh_1);

        // Boundary edges are fixed so the face outline survives the reduction; only interior
        // triangles get collapsed.
        dReduce.SetExternalConstraints(new MeshConstraints());
        MeshConstraintUtil.FixAllBoundaryEdges(dReduce.Constraints, dMesh_1);
        // Target is half the input count with integer division, e.g. 9 triangles reduce toward 4.
        dReduce.ReduceToTriangleCount(mesh.NumTriangles / 2);

        DMesh3 dMesh_2 = new DMesh3(
            dReduce.Mesh,
            true,
            true,
            true,
            true
            );

        // Only the reduced mesh is converted, so the result list holds one entry.
        return GeometryConversion.FacesToTessellatedFaces(new List<DMesh3>() { dMesh_2 });

        #endregion
    }
}
