/*
 * Provides 2D segment tests on homogeneous points, reading only X and Y: an intersection point, a
 * point-on-segment test with a tolerance, and a crossing test built from SignedArea2 orientation
 * values.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System;
using System.Runtime.CompilerServices;
using AlignmentCreator.Extensions;

static class SegmentGeometry
{
    public static bool TryIntersect(HomogeneousPoint pt1, HomogeneousPoint pt2, HomogeneousPoint pt3, HomogeneousPoint pt4, out HomogeneousPoint pt5)
    {
        pt5 = HomogeneousPoint.Undefined();
        double dx1 = pt2.X - pt1.X;
        double dy1 = pt2.Y - pt1.Y;
        double dx2 = pt3.X - pt4.X;
        double dy2 = pt3.Y - pt4.Y;
        // denominator is the cross product of the two directions; below 1e-12 the segments count
        // as parallel. Example: (0,0)-(2,0) and (1,-1)-(1,1) give -4, t = s = 0.5 and the point
        // (1,0).
        double denominator = dx1 * dy2 - dx2 * dy1;
        if (Math.Abs(denominator) < 1e-12)
        {
            return false;
        }

        double dx3 = pt3.X - pt1.X;
        double dy3 = pt3.Y - pt1.Y;
        double t = (dx3 * dy2 - dx2 * dy3) / denominator;

        double s = (dx1 * dy3 - dx3 * dy1) / denominator;
        // t runs from pt1 to pt2 and s from pt3 to pt4; end points count, and on false pt5 stays
        // Undefined.
        if (t < 0.0 || t > 1.0 || s < 0.0 || s > 1.0)
            return false;
        pt5 = new HomogeneousPoint(pt1.X + t * dx1, pt1.Y + t * dy1, 1.0, false);
        return true;
    }

    public static bool IsNearSegment(HomogeneousPoint pt1, HomogeneousPoint pt2, HomogeneousPoint pt, double epsilon)
    {
        double dx = pt2.X - pt1.X;
        double dy = pt2.Y - pt1.Y;
        // This cross product equals the perpendicular distance times the segment length, so
        // epsilon bounds that product rather than the distance itself.
        double denominator = (dx * (pt.Y - pt1.Y) - dy * (pt.X - pt1.X));
        if (denominator > epsilon || denominator < -epsilon)
            return false;
        // The dot product must lie between 0 and the squared length, so the point's projection
        // falls between the ends.
        double param = (pt.X - pt1.X) * dx + (pt.Y - pt1.Y) * dy;
        if (param < 0.0)
            return false;
        double dist = dx * dx + dy * dy;
        if (param > dist)
            return false;
        return true;
    }

    public static bool SegmentsCross(HomogeneousPoint pt1, HomogeneousPoint pt2, HomogeneousPoint pt3, HomogeneousPoint pt4)
    {
        // Both orientation checks must hold; a zero SignedArea2 value makes its product zero,
        // which passes that check.
        bool flag = OrientationsAgree(pt1, pt2, pt3, pt4) && OrientationsAgree(pt4, pt3, pt2, pt1);
        return flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static bool OrientationsAgree(HomogeneousPoint pt1, HomogeneousPoint pt2, HomogeneousPoint pt3, HomogeneousPoint pt4)
    {
        bool flag = HomogeneousPoint.SignedArea2(pt1, pt2, pt3) * HomogeneousPoint.SignedArea2(pt3, pt4, pt1) >= 0.0;
        return flag;
    }
}
