/*
 * Finds the smallest-area rectangle that encloses a point set in the XY plane. The points are
 * first reduced to their convex hull. For each hull edge, the hull is rotated so that edge lies
 * along the X axis and an axis-aligned box is taken. The box with the least area is kept and its
 * corners are rotated back. The XYZ overload drops Z and puts every output corner at the given
 * elevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace AlignmentCreator.Others.MinimumBoundingBox;

public static class MinimalBoundingBox
{
    public static List<XYZ> Calculate(IEnumerable<XYZ> points, double elevation = 0.0)
    {
        var polygon = Calculate(points.Select(p => new Vector2d(p.X, p.Y)).ToArray());
        var bbXYZ = polygon.Points.Select(p => new XYZ(p.X, p.Y, elevation)).ToList();
        return bbXYZ;
    }

    public static Polygon2d Calculate(Vector2d[] points)
    {
        var hull = GeoAlgos.MonotoneChainConvexHull(points);

        // With zero or one hull point there is no edge to align to, so the hull is returned as the
        // result.
        if (hull.Length <= 1) return new Polygon2d { Points = hull.ToList() };

        double minYaw = 0;
        Rectangle2d mbr = null;
        for (var i = 0; i < hull.Length; i++)
        {
            var j = (i + 1) % hull.Length;
            var segment = new Segment2d(
                hull[i],
                hull[j]);

            var maxY = double.MinValue;
            var minY = double.MaxValue;
            var minX = double.MaxValue;
            var maxX = double.MinValue;

            //Angle of segment
            var angle = GetAngle(segment);

            foreach (var p in hull)
            {
                var h = RotatePoint(p, angle);
                maxY = Math.Max(maxY, h.Y);
                minY = Math.Min(minY, h.Y);
                minX = Math.Min(minX, h.X);
                maxX = Math.Max(maxX, h.X);
            }

            var rectangle = new Rectangle2d(new Vector2d(minX, minY), new Vector2d(maxX, maxY));

            // The strict comparison keeps the earliest edge when two areas tie.
            if (mbr == null || mbr.Area() > rectangle.Area())
            {
                mbr = rectangle;
                minYaw = angle;
            }
        }

        return new Polygon2d { Points = mbr.Points.Select(p => RotatePoint(p, -minYaw)).ToList() };
    }

    private static double GetAngle(Segment2d segment)
    {
        var vector = segment.Position - segment.End;
        // The negated arctangent of the slope is the rotation that makes the edge horizontal. For
        // the edge (0,0)-(1,1) it gives -π/4, and rotating (1,1) by that yields about (1.414, 0).
        // A vertical edge gives Atan of ±infinity, which is ±π/2.
        var angle = -Math.Atan(vector.Y / vector.X);
        return angle;
    }

    private static Vector2d RotatePoint(Vector2d point, double angleInRad)
    {
        // Counterclockwise rotation about the origin; rotating by the negated angle undoes it.
        var newX = point.X * Math.Cos(angleInRad) - point.Y * Math.Sin(angleInRad);
        var newY = point.X * Math.Sin(angleInRad) + point.Y * Math.Cos(angleInRad);
        var p = new Vector2d(newX, newY);
        return p;
    }
}
