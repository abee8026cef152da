// Stand-in for geometry3Sharp (g3): queries of one triangle of a mesh.
namespace g3
{
    public static class MeshQueries
    {
        /// <summary>The ray against the mesh's triangle tID (null for an invalid id).</summary>
        public static IntrRay3Triangle3 TriangleIntersection(DMesh3 mesh, int tID, Ray3d ray)
        {
            if (tID == DMesh3.InvalidID)
                return null;
            Vector3d v0 = Vector3d.Zero, v1 = Vector3d.Zero, v2 = Vector3d.Zero;
            mesh.GetTriVertices(tID, ref v0, ref v1, ref v2);
            var intersection = new IntrRay3Triangle3(ray, v0, v1, v2);
            intersection.Find();
            return intersection;
        }
    }
}
