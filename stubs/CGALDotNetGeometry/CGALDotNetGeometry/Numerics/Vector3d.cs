// Stand-in for CGALDotNetGeometry (not served by NuGet): a vector in 3D.
namespace CGALDotNetGeometry.Numerics
{
    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3d Cross(Vector3d v) => Cross(this, v);

        public static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static double Dot(Vector3d a, Vector3d b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3d operator *(Vector3d v, double s) => new Vector3d(v.x * s, v.y * s, v.z * s);
    }
}
