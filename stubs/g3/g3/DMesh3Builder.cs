// Stand-in for geometry3Sharp (g3): builds a mesh from vertex and triangle lists.
using System.Collections.Generic;

namespace g3
{
    public class DMesh3Builder
    {
        /// <summary>Vertices as Vector3d and triangles as Index3i; normals and groups are not kept.</summary>
        public static DMesh3 Build<VType, TType, NType>(IEnumerable<VType> Vertices, IEnumerable<TType> Triangles, IEnumerable<NType> Normals = null, IEnumerable<int> TriGroups = null)
        {
            var mesh = new DMesh3();
            foreach (VType v in Vertices)
                mesh.AppendVertex((Vector3d)(object)v);
            foreach (TType t in Triangles)
                mesh.AppendTriangle((Index3i)(object)t);
            return mesh;
        }
    }
}
