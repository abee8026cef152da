/*
 * Repeats the arc construction of ArcByTangent2d. From a start point, an end point and a start
 * direction, it finds the tangent circle's center and radius, orders the end angles by turning
 * direction and builds an Arc2d. CreateSpline returns null for coincident points, a start
 * direction parallel to the chord, or an exception.
 */
using System;
using BralaVik.Common;
using BralaVik.Curves.Spirals;
using BralaVik.Tools;
using g3;

internal class TangentSplineBuilder
{
    public readonly Vector2d FirstPoint;
    public readonly Vector2d SecondPoint;
    public readonly Vector2d TangentDirection;
    public TangentSplineBuilder(Vector2d firstPoint, Vector2d secondPoint, Vector2d tangentDirection)
    {
        FirstPoint = firstPoint;
        SecondPoint = secondPoint;
        // Normalized so the cross-product sign below depends only on direction.
        TangentDirection = tangentDirection.Normalized;
    }

    public HermiteSpline2d CreateSpline()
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

            var tangent2 = (ds2 - center).Normalized;
            var normal1 = center + tangent2 * r;

            var secTg = (normal1 - FirstPoint).Normalized;
            var tangentCross = TangentDirection.x * secTg.y - TangentDirection.y * secTg.x;
            // A negative cross means the circle lies to the right of the start direction, so the
            // angles are swapped to keep the arc running counterclockwise from the start angle to
            // the end angle.
            if (tangentCross < 0)
            {
                var temp = secAngle;
                secAngle = fixAngle;
                fixAngle = temp;
            }

            var arc = new Arc2d(center, r, fixAngle * MathUtil.Rad2Deg, secAngle * MathUtil.Rad2Deg);

            var tangentS = arc.Tangent(this.SecondPoint);
            

            return null;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    
}
