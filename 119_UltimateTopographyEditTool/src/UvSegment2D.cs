using Autodesk.Revit.DB;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class Segment2D
{
    private readonly UV _start;
    private readonly UV _end;

    public Segment2D(UV start, UV end)
    {
        _start = start;
        _end = end;
    }

    public UV GetStart()
    {
        return _start;
    }

    public UV GetEnd()
    {
        return _end;
    }

    /// <summary>
    /// Tìm giao điểm với đoạn thẳng khác, trả về null nếu không giao nhau
    /// </summary>
    /// <param name="other">Đoạn thẳng khác</param>
    /// <returns>UV</returns>
    public UV Intersect(Segment2D other)
    {
        UV direction = GetEnd() - GetStart();
        UV otherDirection = other.GetEnd() - other.GetStart();
        // Parallel or near-parallel segments give no point; collinear overlaps are also null.
        if (Math.Abs(direction.CrossProduct(otherDirection)) < 1e-10)
        {
            return null;
        }

        // t is the position along this segment, from 0 at the start to 1 at the end; the small
        // tolerance lets points just past either end count.
        double t = (other.GetStart() - GetStart()).CrossProduct(otherDirection) / direction.CrossProduct(otherDirection);
        if (!IsInRange(t))
        {
            return null;
        }
        // Clamping keeps a point within tolerance from landing outside this segment.
        t = Clamp(t);

        double u = (GetStart() - other.GetStart()).CrossProduct(direction) / otherDirection.CrossProduct(direction);
        if (!IsInRange(u))
        {
            return null;
        }

        return GetStart() + direction * t;
    }

    private bool IsInRange(double value)
    {
        return value > -1e-10 && value < 1.0000000001;
    }

    private double Clamp(double value)
    {
        if (value > 1d)
        {
            return 1d;
        }
        if (value < 0d)
        {
            return 0d;
        }
        return value;
    }

    public bool ContainsPoint(UV point)
    {
        UV direction = GetEnd() - GetStart();
        UV offset = point - GetStart();
        double cross = direction.CrossProduct(offset);
        // The point must lie on the line and between the ends.
        if (Math.Abs(cross) > 1e-10) return false;
        double dot = direction.DotProduct(offset);
        return dot > -1e-10 && dot < direction.DotProduct(direction) + 1e-10;
    }
}
