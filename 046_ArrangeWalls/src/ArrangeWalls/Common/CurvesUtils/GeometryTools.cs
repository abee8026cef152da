using System;
using System.Windows;

namespace ArrangeWalls.Common.CurvesUtils
{
    /// <summary>
    /// Plane vector arithmetic on WPF points, and infinite lines through two points, for CurveData.
    /// </summary>
    public static class GeometryTools
    {
        public static double Distance(Point a, Point b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));

        public static double Dot(Point a, Point b) => a.X * b.X + a.Y * b.Y;

        /// <summary>The vector scaled to length 1; a zero vector stays zero.</summary>
        public static Point Normalize(Point a)
        {
            double length = Math.Sqrt(a.X * a.X + a.Y * a.Y);
            return length == 0 ? a : new Point(a.X / length, a.Y / length);
        }

        public static Point Subtract(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y);

        /// <summary>The line through two points; false when they coincide.</summary>
        public static bool TryJoin(Point from, Point to, out InfiniteLine line)
        {
            line = default;
            if (Distance(from, to) == 0)
                return false;
            line = new InfiniteLine(from, Normalize(Subtract(to, from)));
            return true;
        }

        /// <summary>The point where two lines meet; false when they are parallel.</summary>
        public static bool TryMeet(InfiniteLine a, InfiniteLine b, out Point point)
        {
            point = default;
            double cross = a.Direction.X * b.Direction.Y - a.Direction.Y * b.Direction.X;
            if (Math.Abs(cross) < 1e-12)
                return false;
            Point offset = Subtract(b.Origin, a.Origin);
            double t = (offset.X * b.Direction.Y - offset.Y * b.Direction.X) / cross;
            point = new Point(a.Origin.X + a.Direction.X * t, a.Origin.Y + a.Direction.Y * t);
            return true;
        }

        /// <summary>
        /// A line through Origin along the unit vector Direction.
        /// </summary>
        public readonly struct InfiniteLine
        {
            public InfiniteLine(Point origin, Point direction)
            {
                Origin = origin;
                Direction = direction;
            }

            public Point Origin { get; }

            public Point Direction { get; }

            /// <summary>The foot of the perpendicular from the point.</summary>
            public Point Project(Point point)
            {
                double t = Dot(Subtract(point, Origin), Direction);
                return new Point(Origin.X + Direction.X * t, Origin.Y + Direction.Y * t);
            }
        }
    }
}
