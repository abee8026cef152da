// Stand-in for geometry3Sharp (g3): a plane by its unit normal and its constant (the normal's dot product with any point on it).
namespace g3
{
    public struct Plane3d
    {
        public Vector3d Normal;
        public double Constant;

        public Plane3d(Vector3d normal, Vector3d point)
        {
            Normal = normal;
            Constant = normal.Dot(point);
        }

        /// <summary>The plane through three points, its normal by the right-hand rule (v0, v1, v2).</summary>
        public Plane3d(Vector3d v0, Vector3d v1, Vector3d v2)
        {
            Normal = (v1 - v0).Cross(v2 - v0).Normalized;
            Constant = Normal.Dot(v0);
        }

        /// <summary>The signed distance: positive on the side the normal points to.</summary>
        public double DistanceTo(Vector3d p) => Normal.Dot(p) - Constant;
    }
}
