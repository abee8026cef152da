// Stand-in for geometry3Sharp (g3): holds a region (a set of triangles) of a mesh as a submesh.
using System;
using System.Collections.Generic;

namespace g3
{
    public class RegionOperator
    {
        public DMesh3 BaseMesh;
        public DSubmesh3 Region;

        public RegionOperator(DMesh3 mesh, IEnumerable<int> regionTris, Action<DSubmesh3> submeshConfigF = null)
        {
            BaseMesh = mesh;
            Region = new DSubmesh3(mesh, regionTris);
            submeshConfigF?.Invoke(Region);
        }
    }
}
