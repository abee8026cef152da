// Stand-in for geometry3Sharp (g3): a 2D vector of doubles.
using System;

namespace g3
{
    public struct Vector2d : IEquatable<Vector2d>
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double Cross(Vector2d v) => x * v.y - y * v.x;

        public double Distance(Vector2d v) => (this - v).Length;

        public double Dot(Vector2d v) => x * v.x + y * v.y;

        public bool Equals(Vector2d other) => x == other.x && y == other.y;

        public override bool Equals(object obj) => obj is Vector2d other && Equals(other);

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);

        public double Length => Math.Sqrt(x * x + y * y);

        public Vector2d Normalized => Length > 0 ? new Vector2d(x / Length, y / Length) : this;

        public override string ToString() => $"{x:F8} {y:F8}";

        public static readonly Vector2d Zero = new Vector2d(0, 0);

        public static readonly Vector2d MaxValue = new Vector2d(double.MaxValue, double.MaxValue);

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);

        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);

        public static Vector2d operator -(Vector2d v) => new Vector2d(-v.x, -v.y);

        public static Vector2d operator *(Vector2d v, double f) => new Vector2d(v.x * f, v.y * f);

        public static Vector2d operator *(double f, Vector2d v) => v * f;

        public static Vector2d operator /(Vector2d v, double f) => new Vector2d(v.x / f, v.y / f);

        public static bool operator ==(Vector2d a, Vector2d b) => a.Equals(b);

        public static bool operator !=(Vector2d a, Vector2d b) => !a.Equals(b);
    }
}
