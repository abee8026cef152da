/*
 * Holds an undirected segment between two points, so the == operator, Equals and IsSameSegment all
 * treat A-B and B-A as the same segment.
 */
using CGALDotNetGeometry.Numerics;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal struct Segment2d
{
    public Point2d FirstPoint;
    public Point2d SecondPoint;

    public Segment2d(Point2d first, Point2d second)
    {
        FirstPoint = first;
        SecondPoint = second;
    }

    public static bool operator ==(Segment2d left, Segment2d right)
    {
        // segments are equal regardless of direction
        return (left.FirstPoint == right.FirstPoint && left.SecondPoint == right.SecondPoint)
            || (left.FirstPoint == right.SecondPoint && left.SecondPoint == right.FirstPoint);
    }

    public static bool operator !=(Segment2d left, Segment2d right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        // Null or any object that is not a Segment2d is unequal.
        if (obj is Segment2d other)
        {
            return this == other;
        }
        return false;
    }

    public bool IsSameSegment(Segment2d other)
    {
        return this == other;
    }

    public override int GetHashCode()
    {
        // The sum does not depend on point order, so both directions of one segment hash alike, as
        // the direction-free equality requires.
        return FirstPoint.GetHashCode() + SecondPoint.GetHashCode();
    }
}
