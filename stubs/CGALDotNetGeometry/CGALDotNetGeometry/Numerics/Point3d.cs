// Stand-in for CGALDotNetGeometry (not served by NuGet): a point in 3D.
using System;

namespace CGALDotNetGeometry.Numerics
{
    public struct Point3d : IEquatable<Point3d>
    {
        public double x;
        public double y;
        public double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static double Distance(Point3d a, Point3d b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public bool Equals(Point3d other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is Point3d other && Equals(other);

        public override int GetHashCode() => (x.GetHashCode() * 397 ^ y.GetHashCode()) * 397 ^ z.GetHashCode();

        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.x, p.y, p.z);

        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.x + v.x, a.y + v.y, a.z + v.z);

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Point3d operator -(Point3d a, Point3d b) => new Point3d(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Point3d operator *(Point3d a, double s) => new Point3d(a.x * s, a.y * s, a.z * s);

        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);

        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
    }
}
