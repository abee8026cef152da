using System;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The fillet arc between two lines: tangent to both, either of a given radius (with the lines
/// trimmed to its tangent points) or passing through the point picked between them, on the
/// bisector of their corner.
/// </summary>
internal sealed class LineFilletCalculator
{
    private readonly Line _first;
    private readonly Line _second;
    private readonly XYZ _point;

    public LineFilletCalculator(Line first, Line second, XYZ point)
    {
        _first = first;
        _second = second;
        _point = point;
    }

    /// <summary>
    /// The fillet through the picked point, or null when the lines are parallel or the point does
    /// not lie inside their corner.
    /// </summary>
    public Curve Compute()
    {
        var corner = GetCorner(_first, _second);
        if (corner is null || _point is null) return null;
        var (apex, u1, u2) = corner.Value;
        var bisector = (u1 + u2).Normalize();
        double halfAngle = u1.AngleTo(u2) / 2;
        double distance = (_point - apex).DotProduct(bisector);
        double factor = 1 / Math.Sin(halfAngle) - 1;
        if (distance <= 1e-09 || factor <= 1e-09) return null;
        return CreateFillet(apex, u1, u2, distance / factor)?.Item3;
    }

    /// <summary>
    /// Both lines trimmed (or extended) to the tangent points of a fillet of the given radius,
    /// and the fillet itself; nulls when the lines are parallel or the radius does not fit.
    /// </summary>
    public static (Line, Line, Curve) ComputeFillet(Line first, Line second, double radius)
    {
        var corner = GetCorner(first, second);
        if (corner is null || radius <= 0) return (null, null, null);
        var (apex, u1, u2) = corner.Value;
        return CreateFillet(apex, u1, u2, radius, first, second) ?? (null, null, null);
    }

    private static (Line, Line, Curve)? CreateFillet(XYZ apex, XYZ u1, XYZ u2, double radius, Line first = null, Line second = null)
    {
        double halfAngle = u1.AngleTo(u2) / 2;
        if (halfAngle < 1e-06 || Math.PI / 2 - halfAngle < 1e-06) return null;
        double tangentLength = radius / Math.Tan(halfAngle);
        var bisector = (u1 + u2).Normalize();
        var t1 = apex + u1 * tangentLength;
        var t2 = apex + u2 * tangentLength;
        var middle = apex + bisector * (radius / Math.Sin(halfAngle) - radius);
        Curve fillet;
        try
        {
            fillet = Arc.Create(t1, t2, middle);
        }
        catch (Exception)
        {
            return null;
        }
        Line trimmed1 = first is null ? null : Trim(first, apex, t1);
        Line trimmed2 = second is null ? null : Trim(second, apex, t2);
        return (trimmed1, trimmed2, fillet);
    }

    /// <summary>
    /// The line from its end away from the corner to the tangent point, in the line's direction.
    /// </summary>
    private static Line Trim(Line line, XYZ apex, XYZ tangentPoint)
    {
        var start = line.GetEndPoint(0);
        var end = line.GetEndPoint(1);
        bool startIsFar = start.DistanceTo(apex) >= end.DistanceTo(apex);
        var far = startIsFar ? start : end;
        if (far.DistanceTo(tangentPoint) < 1e-06) return null;
        return startIsFar ? Line.CreateBound(far, tangentPoint) : Line.CreateBound(tangentPoint, far);
    }

    /// <summary>
    /// Where the two (unbound) lines meet, and the unit directions from there toward each line's
    /// end farther from it; null for parallel lines.
    /// </summary>
    private static (XYZ, XYZ, XYZ)? GetCorner(Line first, Line second)
    {
        var p1 = first.GetEndPoint(0);
        var d1 = (first.GetEndPoint(1) - p1).Normalize();
        var p2 = second.GetEndPoint(0);
        var d2 = (second.GetEndPoint(1) - p2).Normalize();
        var cross = d1.CrossProduct(d2);
        double denominator = cross.DotProduct(cross);
        if (denominator < 1e-12) return null;
        double t = (p2 - p1).CrossProduct(d2).DotProduct(cross) / denominator;
        var apex = p1 + d1 * t;
        return (apex, Away(first, apex), Away(second, apex));
    }

    private static XYZ Away(Line line, XYZ apex)
    {
        var start = line.GetEndPoint(0);
        var end = line.GetEndPoint(1);
        var far = start.DistanceTo(apex) >= end.DistanceTo(apex) ? start : end;
        return (far - apex).Normalize();
    }
}
