/*
 * Converts Revit meshes, solids and TriangleData lists into g3 DMesh3 meshes, and a DMesh3 back
 * into TriangleData. Each converter builds a vertex list and an index map, then turns every
 * triangle into an Index3i of positions in that list before DMesh3Builder.Build. Revit geometry is
 * keyed by the XYZ string, TriangleData by the integer paired with each vertex. CreateMesh makes a
 * two-triangle quad from four points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using g3;
using g3.math;
using g3.mesh;
using MainLogic.Pound;
using PluginLib.Extensions;

namespace MainLogic.GeometryConversion
{
    public static class MeshHelper
    {
        /// <summary>
        /// Maps each corner to its vertex index through the same string key the caller stored; a
        /// corner whose string was never stored makes the dictionary throw KeyNotFoundException.
        /// </summary>
        private static Index3i Triangle(
      MeshTriangle triangle,
      Dictionary<string, int> vertexDict)
        {
            XYZ vertex1 = triangle.get_Vertex(0);
            XYZ vertex2 = triangle.get_Vertex(1);
            XYZ vertex3 = triangle.get_Vertex(2);
            int num1 = vertexDict[vertex1.ToString()];
            int num2 = vertexDict[vertex2.ToString()];
            int num3 = vertexDict[vertex3.ToString()];
            return new Index3i(num1, num2, num3);
        }

        public static DMesh3 ToMesh(Autodesk.Revit.DB.Mesh mesh)
        {
            List<Vector3f> vector3fList = new List<Vector3f>();
            Dictionary<string, int> vertexDict = new Dictionary<string, int>();
            for (int index = 0; index < mesh.Vertices.Count; ++index)
            {
                XYZ vertex = mesh.Vertices[index];
                Vector3f vector3f = vertex.ToVector3f();
                vector3fList.Add(vector3f);
                // Vertices with the same string keep separate list entries, but the later index
                // overwrites the key, so triangles through either point use the later one.
                vertexDict[vertex.ToString()] = index;
            }
            IEnumerable<Index3i> indices = Enumerable.Range(0, mesh.NumTriangles).Select<int, MeshTriangle>(new Func<int, MeshTriangle>(mesh.get_Triangle)).Select<MeshTriangle, Index3i>((Func<MeshTriangle, Index3i>) (triangle => MeshHelper.Triangle(triangle, vertexDict)));
            return DMesh3Builder.Build<Vector3f, Index3i, Vector3f>((IEnumerable<Vector3f>) vector3fList, indices);
        }

        /// <summary>
        /// Splits points 0, 1, 2, 3 into triangles (0,1,2) and (2,3,0) along the 0-2 diagonal; the
        /// indices reach point 3.
        /// </summary>
        public static DMesh3 CreateMesh(List<Vector3d> points)
        {
            List<Index3i> indices = new List<Index3i>()
            {
                new Index3i(0, 1, 2),
                new Index3i(2, 3, 0)
            };
            return DMesh3Builder.Build<Vector3d, Index3i, Vector3d>((IEnumerable<Vector3d>) points, (IEnumerable<Index3i>) indices);
        }

        public static DMesh3 ToMesh(Solid topoBb)
        {
            Dictionary<string, int> vertexDict = new Dictionary<string, int>();
            int num1 = 0;
            List<Vector3f> vector3fList = new List<Vector3f>();
            List<Index3i> indices = new List<Index3i>();
            // Faces are triangulated one by one into a shared vertex list, so a point on the
            // border of two faces gets one index and the result is joined across face edges.
            foreach (Face face in topoBb.Faces.Cast<Face>())
            {
                Autodesk.Revit.DB.Mesh mesh = face.Triangulate();
                for (int index = 0; index < mesh.Vertices.Count; ++index)
                {
                    XYZ vertex = mesh.Vertices[index];
                    string key = vertex.ToString();
                    // Only unseen strings are added, with num1 as the next free index; two
                    // four-corner faces sharing an edge give 4 + 4 corners but 6 vertices.
                    if (!vertexDict.ContainsKey(key))
                    {
                        Vector3f vector3f = vertex.ToVector3f();
                        vector3fList.Add(vector3f);
                        vertexDict[key] = num1;
                        ++num1;
                    }
                }
                for (int index = 0; index < mesh.NumTriangles; ++index)
                {
                    Index3i index3i = MeshHelper.Triangle(mesh.get_Triangle(index), vertexDict);
                    indices.Add(index3i);
                }
            }
            return DMesh3Builder.Build<Vector3f, Index3i, Vector3f>((IEnumerable<Vector3f>) vector3fList, indices);
        }

        public static DMesh3 ToMesh(List<TriangleData> topoBb)
        {
            List<Vector3d> source = new List<Vector3d>();
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            int num = 0;
            List<Index3i> indices = new List<Index3i>();
            foreach (TriangleData triangleData in topoBb)
            {
                int[] numArray = new int[3];
                List<(Vector3d, int)> vertices = triangleData.GetVertices();
                for (int index = 0; index < vertices.Count; ++index)
                {
                    (Vector3d, int) tuple = vertices[index];
                    // The integer paired with each vertex identifies it across triangles; the
                    // first time it is seen it gets the next index. Example: triangles with ids
                    // (7,8,9) and (9,8,10) become (0,1,2) and (2,1,3).
                    if (dictionary.ContainsKey(tuple.Item2))
                    {
                        numArray[index] = dictionary[tuple.Item2];
                    }
                    else
                    {
                        dictionary[tuple.Item2] = num;
                        numArray[index] = num;
                        source.Add(tuple.Item1);
                        ++num;
                    }
                }
                indices.Add(new Index3i(numArray));
            }
            return DMesh3Builder.Build<Vector3d, Index3i, Vector3f>((IEnumerable<Vector3d>) source, indices);
        }

        public static List<TriangleData> GetTriangles(this DMesh3 mesh)
        {
            List<TriangleData> triangles = new List<TriangleData>();
            // Wraps each triangle id from 0 to TriangleCount - 1 in a TriangleData tied to this
            // mesh.
            for (int triangleID = 0; triangleID < mesh.TriangleCount; ++triangleID)
                triangles.Add(new TriangleData(triangleID, mesh));
            return triangles;
        }
    }
}
