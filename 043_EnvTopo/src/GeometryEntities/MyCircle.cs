/*
 * Computes the circle through three points in the XY plane; their Z values play no part in the
 * center. Collinear or coincident points leave Center null and Radius 0, which IsValid reports as
 * false.
 */
using System;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.GeometryEntities
{
    public class MyCircle
    {
        public EnvPoint Center { get; }
        public double Radius { get; }

        public MyCircle(EnvPoint point1, EnvPoint point2, EnvPoint point3)
        {
            var x21 = point2.X - point1.X;
            var y21 = point2.Y - point1.Y;
            var x31 = point3.X - point1.X;
            var y31 = point3.Y - point1.Y;

            var f = x21 * (point1.X + point2.X) + y21 * (point1.Y + point2.Y);
            var g = x31 * (point1.X + point3.X) + y31 * (point1.Y + point3.Y);
            // Twice the cross product of p2 − p1 and p3 − p1; a value near zero means the points
            // are collinear. Example: (0,0), (2,0) and (0,2) give f = 4, g = 4 and c = 8, so the
            // center is (1,1,0) and the radius is √2.
            var c = 2 * (x21 * (point3.Y - point2.Y) - y21 * (point3.X - point2.X));
            if (Math.Abs(c) < 1e-7) return;
            var x = (y31 * f - y21 * g) / c;
            var y = (x21 * g - x31 * f) / c;
            Center = new EnvPoint(x, y, 0);

            Radius = Center.DistanceTo(point1);
        }

        public bool IsValid()
        {
            return Center != null;
        }
    }
}
