using System;

/// <summary>
/// The segment helpers that 158's RegionBuilder calls (there the edge is named EdgeSegment): its
/// ends, whether a point is one of them or lies inside the edge, and the split at a point.
/// </summary>
internal readonly partial struct EdgeRecord
{
    public void Deconstruct(out Point2 start, out Point2 end)
    {
        start = this.start;
        end = this.end;
    }

    /// <summary>
    /// Whether the point is within the tolerance of either end.
    /// </summary>
    public bool HasEndpoint(Point2 point, double tolerance)
    {
        return Distance(point, start) <= tolerance || Distance(point, end) <= tolerance;
    }

    /// <summary>
    /// Whether the point lies on the edge, within the tolerance of it, between its ends (an end
    /// itself does not count).
    /// </summary>
    public bool ContainsInterior(Point2 point, double tolerance)
    {
        if (HasEndpoint(point, tolerance))
            return false;
        double dx = end.X - start.X;
        double dy = end.Y - start.Y;
        double lengthSquared = dx * dx + dy * dy;
        if (lengthSquared == 0.0)
            return false;
        double t = ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared;
        if (t <= 0.0 || t >= 1.0)
            return false;
        return Distance(point, new Point2(start.X + t * dx, start.Y + t * dy)) <= tolerance;
    }

    /// <summary>
    /// The two pieces of the edge on either side of the point, both of the edge's kind.
    /// </summary>
    public (EdgeRecord, EdgeRecord) SplitAt(Point2 point)
    {
        return (new EdgeRecord(start, point, kind), new EdgeRecord(point, end, kind));
    }

    private static double Distance(Point2 a, Point2 b)
    {
        return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }
}
