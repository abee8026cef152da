/*
 * Immutable 2D segment between two WPF Points that gives its length, unit direction and unit
 * normal, and tests points against the segment using GeometryTools lines. Contains projects a
 * point onto the infinite line and checks where it falls along the segment. TryIntersect meets the
 * two infinite lines and then requires the meeting point to lie on both segments.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace ArrangeWalls.Common.CurvesUtils
{
    public readonly struct CurveData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Point m_from;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Point m_to;

        public CurveData(Point from, Point to)
        {
            this = default;
            m_from = from;
            m_to = to;
        }
        public Point From
        {
            get { return m_from; }
        }
        public Point To
        {
            get { return m_to; }
        }
        public double Length
        {
            get
            {
                return GeometryTools.Distance(From, To);
            }
        }
        public Point Direction
        {
            get
            {
                return GeometryTools.Normalize(GeometryTools.Subtract(To, From));
            }
        }
        public Point Normal
        {
            get
            {
                // Rotates the direction a quarter turn counterclockwise: From (0,0) To (2,0) gives
                // Normal (0,1).
                return GeometryTools.Normalize(new Point(-(To.Y - From.Y), (To.X - From.X)));
            }
        }
        public bool IsFinite
        {
            // Only NaN is rejected; infinite coordinates still count as finite here.
            get { return !Double.IsNaN(From.X) && !Double.IsNaN(From.Y) && !Double.IsNaN(To.X) && !Double.IsNaN(To.Y); }
        }
        public bool Contains(Point target, bool inclusive = true)
        {
            if (!GeometryTools.TryJoin(From, To, out GeometryTools.InfiniteLine infiniteLine))
            {
                return false;
            }
            target = infiniteLine.Project(target);
            Point direction = this.Direction;
            // t is 0 at From and 1 at To: with From (0,0) and To (4,0), the target (1,3) projects
            // to (1,0), and t = 1/4.
            double t = (GeometryTools.Dot(direction, GeometryTools.Subtract(target, From)) / GeometryTools.Dot(direction, GeometryTools.Subtract(To, From)));
            // The exclusive form also leaves out points within a small margin of either end.
            return (inclusive ? t >= 0 && t <= 1 : t > 1.9073486328125e-06 && t < 0.9999980926513672);
        }
        public bool TryIntersect(CurveData other, out Point point, bool inclusive = true)
        {
            point = default;

            if (!(GeometryTools.TryJoin(From, To, out var infiniteLine) && GeometryTools.TryJoin(other.From, other.To, out var otherLine)))
                return false;

            // If the lines meet but the point misses a segment, the method returns false while
            // point still holds the meeting point.
            if (!GeometryTools.TryMeet(infiniteLine, otherLine, out point))
                return false;

            return (Contains(point, inclusive) && other.Contains(point, inclusive));
        }

        public override string ToString()
        {
            return String.Format("[From: {0} To: {1}]", From, To);
        }
    }
}
