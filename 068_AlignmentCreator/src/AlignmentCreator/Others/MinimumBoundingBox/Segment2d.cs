/*
 * Bounded segment built on Line2d. Position is the start and Direction is the unnormalized vector
 * to End, so Position plus Direction equals End.
 */
using System;

namespace AlignmentCreator.Others.MinimumBoundingBox;

public class Segment2d : Line2d
{
    public Segment2d(Vector2d point1, Vector2d point2) : base(point1, point2 - point1)
    {
        End = point2;
    }

    public Vector2d End { get; set; }

    public double Length()
    {
        var value = Math.Abs(Position.Distance(End));
        return value;
    }

    public override string ToString()
    {
        var str = $"from {Position} to {End}";
        return str;
    }
}
