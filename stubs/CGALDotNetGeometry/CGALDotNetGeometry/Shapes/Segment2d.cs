// Stand-in for CGALDotNetGeometry (not served by NuGet): a line segment in the plane from A to B.
using System;
using CGALDotNetGeometry.Numerics;

namespace CGALDotNetGeometry.Shapes
{
    public struct Segment2d : IEquatable<Segment2d>
    {
        public Point2d A;
        public Point2d B;

        public Segment2d(Point2d a, Point2d b)
        {
            A = a;
            B = b;
        }

        /// <summary>The point of the segment closest to p; t is its parameter from A (0) to B (1).</summary>
        public Point2d Closest(Point2d p, out double t)
        {
            double dx = B.x - A.x, dy = B.y - A.y, lengthSquared = dx * dx + dy * dy;
            t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - A.x) * dx + (p.y - A.y) * dy) / lengthSquared));
            return A + (B - A) * t;
        }

        public bool Equals(Segment2d other) => A == other.A && B == other.B;

        public override bool Equals(object obj) => obj is Segment2d other && Equals(other);

        public override int GetHashCode() => A.GetHashCode() * 397 ^ B.GetHashCode();

        /// <summary>True when the segments meet (ends included); t and s are the meeting point's parameters on this segment and on the other.</summary>
        public bool Intersects(Segment2d other, out double t, out double s)
        {
            double rx = B.x - A.x, ry = B.y - A.y, qx = other.B.x - other.A.x, qy = other.B.y - other.A.y;
            double denominator = rx * qy - ry * qx, wx = other.A.x - A.x, wy = other.A.y - A.y;
            t = s = 0;
            if (denominator == 0)
                return false;
            t = (wx * qy - wy * qx) / denominator;
            s = (wx * ry - wy * rx) / denominator;
            return t >= 0 && t <= 1 && s >= 0 && s <= 1;
        }

        public static bool operator ==(Segment2d a, Segment2d b) => a.Equals(b);

        public static bool operator !=(Segment2d a, Segment2d b) => !a.Equals(b);
    }
}
