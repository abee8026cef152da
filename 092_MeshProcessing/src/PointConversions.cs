/*
 * Extension methods that convert between Revit XYZ values and the CGALDotNetGeometry point, vector
 * and triangle types. Every conversion to 2D keeps X and Y and drops Z, which projects onto the XY
 * plane.
 */
using System;
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;

internal static partial class PointConversions
{
    public static Point2d ToPoint2d(this Point3d point)
    {
        return new Point2d(point.x, point.y);
    }

    public static Triangle2d ToTriangle2d(this Triangle3d triangle)
    {
        // Projects each corner separately, so a vertical 3D triangle collapses to a degenerate 2D
        // one.
        return new Triangle2d(ToPoint2d(triangle.A), ToPoint2d(triangle.B), ToPoint2d(triangle.C));
    }

    public static Vector2d ToVector2d(this Vector3d vector)
    {
        return new Vector2d(vector.x, vector.y);
    }

    public static Point3d XyzToPoint3d(this XYZ point)
    {
        return new Point3d(point.X, point.Y, point.Z);
    }

    public static Point2d XyzToPoint2d(this XYZ point)
    {
        return new Point2d(point.X, point.Y);
    }

    public static XYZ ToXyz(this Point3d point)
    {
        return new XYZ(point.x, point.y, point.z);
    }

    public static double DistanceTo(this Point2d point, Point2d other)
    {
        // Euclidean distance, e.g. (0,0) to (3,4) gives 5.
        return Math.Sqrt(Math.Pow(point.x - other.x, 2d) + Math.Pow(point.y - other.y, 2d));
    }

    public static double DistanceToOrigin(this Point2d point)
    {
        // Uses default(Point2d) as the origin.
        return DistanceTo(point, default(Point2d));
    }

    public static Vector3d ToVector3d(this Point3d point)
    {
        // Gives a vector from the origin with the same three components as the point.
        return new Vector3d(point.x, point.y, point.z);
    }
}
