// Stand-in for geometry3Sharp (g3): a 3D vector of doubles.
using System;

namespace g3
{
    public struct Vector3d : IEquatable<Vector3d>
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

        public Vector3d Cross(Vector3d v) => new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);

        public double Dot(Vector3d v) => x * v.x + y * v.y + z * v.z;

        public bool Equals(Vector3d other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is Vector3d other && Equals(other);

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);

        public double Length => Math.Sqrt(x * x + y * y + z * z);

        public Vector3d Normalized => Length > 0 ? new Vector3d(x / Length, y / Length, z / Length) : this;

        public Vector2d xy => new Vector2d(x, y);

        public static readonly Vector3d Zero = new Vector3d(0, 0, 0);

        public static readonly Vector3d AxisX = new Vector3d(1, 0, 0);

        public static readonly Vector3d AxisY = new Vector3d(0, 1, 0);

        public static readonly Vector3d AxisZ = new Vector3d(0, 0, 1);

        public double this[int i] => i == 0 ? x : i == 1 ? y : z;

        public double Distance(Vector3d v) => (this - v).Length;

        public bool EpsilonEqual(Vector3d v, double epsilon) =>
            Math.Abs(x - v.x) <= epsilon && Math.Abs(y - v.y) <= epsilon && Math.Abs(z - v.z) <= epsilon;

        public bool IsFinite => !(double.IsNaN(x) || double.IsInfinity(x) || double.IsNaN(y) || double.IsInfinity(y) || double.IsNaN(z) || double.IsInfinity(z));

        /// <summary>Makes the vector unit length in place; returns its length before (0 leaves it as it is).</summary>
        public double Normalize()
        {
            double length = Length;
            if (length > 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }
            return length;
        }

        public void Add(Vector3d v)
        {
            x += v.x;
            y += v.y;
            z += v.z;
        }

        public void Subtract(Vector3d v)
        {
            x -= v.x;
            y -= v.y;
            z -= v.z;
        }

        public static Vector3d operator *(Vector3d v, double f) => f * v;

        public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.x / f, v.y / f, v.z / f);

        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.x, -v.y, -v.z);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3d operator *(double f, Vector3d v) => new Vector3d(v.x * f, v.y * f, v.z * f);

        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);

        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);

        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);
    }
}
