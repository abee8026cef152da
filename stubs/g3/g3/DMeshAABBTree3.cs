// Stand-in for geometry3Sharp (g3): ray queries on a mesh. No tree is built: each query tests every triangle.
namespace g3
{
    public class DMeshAABBTree3
    {
        private readonly DMesh3 mesh;

        public DMeshAABBTree3(DMesh3 m, bool autoBuild = false)
        {
            mesh = m;
        }

        public DMesh3 Mesh => mesh;

        /// <summary>The triangle the ray meets first, or DMesh3.InvalidID.</summary>
        public int FindNearestHitTriangle(Ray3d ray, double fMaxDist = double.MaxValue)
        {
            int nearest = DMesh3.InvalidID;
            double nearestT = fMaxDist;
            foreach (int tid in mesh.TriangleIndices())
            {
                var intersection = MeshQueries.TriangleIntersection(mesh, tid, ray);
                if (intersection.Hit && intersection.RayParameter < nearestT)
                {
                    nearestT = intersection.RayParameter;
                    nearest = tid;
                }
            }
            return nearest;
        }
    }
}
