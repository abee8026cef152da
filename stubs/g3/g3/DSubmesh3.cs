// Stand-in for geometry3Sharp (g3): a copy of some triangles of a mesh as a mesh of their own (vertices renumbered).
using System.Collections.Generic;

namespace g3
{
    public class DSubmesh3
    {
        public DMesh3 BaseMesh;
        public DMesh3 SubMesh;

        public DSubmesh3(DMesh3 mesh, IEnumerable<int> subTriangles)
        {
            BaseMesh = mesh;
            SubMesh = new DMesh3();
            var map = new Dictionary<int, int>();
            foreach (int tid in subTriangles)
            {
                if (!mesh.IsTriangle(tid))
                    continue;
                Index3i t = mesh.GetTriangle(tid);
                int[] v = new int[3];
                for (int j = 0; j < 3; j++)
                {
                    if (!map.TryGetValue(t[j], out v[j]))
                        map[t[j]] = v[j] = SubMesh.AppendVertex(mesh.GetVertex(t[j]));
                }
                SubMesh.AppendTriangle(v[0], v[1], v[2]);
            }
        }
    }
}
