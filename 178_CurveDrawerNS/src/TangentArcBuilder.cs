/*
 * Builds an arc from a start point to an end point that leaves the start along a given tangent.
 * The center is where the line through the start, perpendicular to the tangent, meets the
 * perpendicular bisector of the chord. The arc is then fixed by a third point on it, at the radius
 * from that center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class TangentArcBuilder
{
    private readonly XYZ startPoint;
    private readonly XYZ endPoint;
    private readonly XYZ tangent;

    public TangentArcBuilder(XYZ start, XYZ end, XYZ tangent)
    {
        this.startPoint = start;
        this.endPoint = end;
        this.tangent = tangent;
    }
    public Curve BuildArc()
    {
        try
        {
            XYZ start = this.startPoint;
            XYZ end = this.endPoint;
            XYZ n = VectorExtensions.ComputeNormal(new List<XYZ>() { start, end, start + this.tangent });
            XYZ i = n.CrossProduct(this.tangent).Normalize();
            Line x = Line.CreateUnbound(start, i);
            XYZ direction = (end - start).Normalize();
            XYZ a = n.CrossProduct(direction).Normalize();
            XYZ mid_point = (end + start) * 0.5;
            Line others = Line.CreateUnbound(mid_point, a);
            // No intersection, as with a tangent parallel to the chord, gives null, and so does
            // any exception.
            XYZ point = CurveIntersector.GetIntersections(x, others).FirstOrDefault();
            if (point == null)
            {
                return null;
            }
            double radius = point.DistanceTo(start);
            var middle_point = point + (mid_point - point).Normalize() * radius;
            var direction_to_start = (start - point).Normalize();
            var cross_d = direction_to_start.CrossProduct(this.tangent);
            var intermediate_v = mid_point - point;
            var other_cross_d = direction_to_start.CrossProduct(intermediate_v);
            // Only the Z components are compared to pick the side. For example, start (0,0,0), end
            // (2,0,0) and tangent (1,1,0) give center (1,-1,0), radius √2 and middle point
            // (1,√2−1,0).
            var same_side = Math.Sign(cross_d.Z) == Math.Sign(other_cross_d.Z);
            if (!same_side)
            {
                middle_point = point - (mid_point - point).Normalize() * radius;
            }
            return Arc.Create(start, end, middle_point);
        }
        catch
        {
            return null;
        }
    }
}
