// Stand-in for CGALDotNetGeometry (not served by NuGet): a point in the plane.
using System;

namespace CGALDotNetGeometry.Numerics
{
    public struct Point2d : IEquatable<Point2d>
    {
        public double x;
        public double y;

        public Point2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(Point2d other) => x == other.x && y == other.y;

        public override bool Equals(object obj) => obj is Point2d other && Equals(other);

        public override int GetHashCode() => x.GetHashCode() * 397 ^ y.GetHashCode();

        public double X => x;

        public double Y => y;

        public override string ToString() => $"{x},{y}";

        public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.x + b.x, a.y + b.y);

        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.x + v.x, a.y + v.y);

        public static Point2d operator -(Point2d a, Point2d b) => new Point2d(a.x - b.x, a.y - b.y);

        public static Point2d operator *(Point2d a, double s) => new Point2d(a.x * s, a.y * s);

        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);

        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
    }
}
