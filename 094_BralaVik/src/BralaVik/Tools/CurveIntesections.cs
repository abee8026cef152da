/*
 * Intersects unbounded lines in 2D and 3D and bounded segments in 2D. Each method sets a zero
 * result and returns false when the inputs are parallel. For segments it also returns false when
 * the crossing lies outside either one.
 */
using g3;
using System;

namespace BralaVik.Tools
{
    public static class CurveIntesections
    {
        public static double InfinityValue = ResourceTables.GetDouble(3);

        public static bool UnboundLinesIntersection(Vector2d point1, Vector2d direction1, Vector2d point2, Vector2d direction2, out Vector2d result)
        {
            result = Vector2d.Zero;

            var d = direction1.x * direction2.y - direction1.y * direction2.x;

            // The tolerance is scaled by both direction lengths, so unnormalized directions are
            // judged by angle rather than by size.
            if (Math.Abs(d) <= MathUtil.ZeroTolerance * direction1.Length * direction2.Length)
                return false;

            var distance = point2 - point1;

            // Solves point1 + t·direction1 = point2 + s·direction2 by crossing both sides with
            // direction2, which removes s. Example: (0,0) along (1,0) and (2,-1) along (0,1) give
            // d = 1, t = 2, result (2,0).
            var parameter = (distance.x * direction2.y - distance.y * direction2.x) / d;

            result = point1 + parameter * direction1;

            return true;
        }

        public static bool UnboundLinesIntersection(Vector3d point1, Vector3d direction1, Vector3d point2, Vector3d direction2, out Vector3d result)
        {
            result = Vector3d.Zero;
            
            var n = direction1.Cross(direction2);
            if (n.Length <= MathUtil.ZeroTolerance * direction1.Length * direction2.Length) return false;

            Vector3d c = point2 - point1;
            var c1c1 = direction1.Dot(direction1);
            var c1c2 = direction1.Dot(direction2);
            var c2c2 = direction2.Dot(direction2);
            var c1p1 = direction1.Dot(c);
            var c1p2 = direction2.Dot(c);
            var delta = (c1c1 * c2c2) - (c1c2 * c1c2);

            if (Math.Abs(delta) < Double.Epsilon)
                return false;

            // These are the least-distance equations, so for skew lines the result is the point on
            // the first line nearest the second, not a true crossing.
            var t1 = (c2c2 * c1p1 - c1c2 * c1p2) / delta;

            result = point1 + t1 * direction1;

            return true;
        }

        public static bool BoundLinesIntersection(Vector2d pointA1, Vector2d pointA2, Vector2d pointB1, Vector2d pointB2,
            out Vector2d result)
        {
            result = Vector2d.Zero;

            Vector2d da = pointA2 - pointA1;
            Vector2d db = pointB2 - pointB1;

            var d = da.Cross(db);

            if (Math.Abs(d) < Double.Epsilon)
                return false;

            Vector2d dc = pointB1 - pointA1;
            var ta = dc.Cross(db) / d;
            var tb = dc.Cross(da) / d;

            // Both parameters may equal 0 or 1, so segments touching at an endpoint count as
            // intersecting.
            if (ta < 0 || ta > 1 || tb < 0 || tb > 1)
                return false;

            result = pointA1 + ta * da;

            return true;
        }

        public static bool BoundLinesIntersection(Segment2d segmentA, Segment2d segmentB, out Vector2d result) =>
            BoundLinesIntersection(segmentA.P0, segmentA.P1, segmentB.P0, segmentB.P1, out result);
    }
}
