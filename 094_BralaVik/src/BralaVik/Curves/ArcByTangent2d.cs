/*
 * Builds a circular arc that starts at FirstPoint heading along a given direction and passes
 * through SecondPoint. Create puts the center where the normal at the first point crosses the
 * chord's perpendicular bisector. It takes the radius and both end angles from that center and
 * orders the angles by turning direction. It then stores and returns an Arc2d, or returns null for
 * coincident points, a tangent parallel to the chord, or any exception.
 */
using g3;
using System;
using BralaVik.Tools;

namespace BralaVik.Curves
{
    public class ArcByTangent2d
    {
        public readonly Vector2d FirstPoint;
        public readonly Vector2d SecondPoint;
        public readonly Vector2d TangentDirection;

        public Arc2d Arc;

        public ArcByTangent2d(Vector2d firstPoint, Vector2d secondPoint, Vector2d tangentDirection)
        {
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
            // Normalized here so the turning test in Create measures direction only.
            TangentDirection = tangentDirection.Normalized;
        }

        public Arc2d Create()
        {
            try
            {
                var d = (SecondPoint - FirstPoint);

                if (d.Length < Double.Epsilon)
                    return null;

                var ds2 = FirstPoint + d / 2;
                var dNorm = d.Normalized;

                var normTangent = new Vector2d(-TangentDirection.y, TangentDirection.x).Normalized;
                var normDNorm = new Vector2d(-dNorm.y, dNorm.x).Normalized;

                if (!CurveIntesections.UnboundLinesIntersection(FirstPoint, normTangent, ds2,
                    normDNorm, out var center))
                    return null;

                var r = (center - FirstPoint).Length;

                var fixAngle = Math.Atan2(FirstPoint.y - center.y, FirstPoint.x - center.x);
                var secAngle = Math.Atan2(SecondPoint.y - center.y, SecondPoint.x - center.x);

                var tangent2 = (ds2-center).Normalized;
                var normal1 = center + tangent2 * r;

                var secTg = (normal1 - FirstPoint).Normalized;
                var tangentCross = TangentDirection.x * secTg.y - TangentDirection.y * secTg.x;
                // Example: (0,0) to (2,0) with tangent (1,1) gives center (1,-1), start 135° and
                // end 45°. The cross is negative, so the angles swap to 45°→135°, a span passing
                // (1,0.414).
                if (tangentCross < 0)
                {
                    var temp = secAngle;
                    secAngle = fixAngle;
                    fixAngle = temp;
                }

                Arc = new Arc2d(center, r, fixAngle * MathUtil.Rad2Deg, secAngle * MathUtil.Rad2Deg);

                return Arc;
            }
            catch (Exception e)
            {
                return null;
            }
        }

    }
}
