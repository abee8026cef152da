/*
 * A 2D segment whose equality ignores direction: an edge from A to B equals an edge from B to A,
 * and both operators, Equals and IsSameSegment agree on this.
 */
using CGALDotNetGeometry.Numerics;

internal struct TopologyEdge
{
    public Point2d Start;
    public Point2d End;

    public TopologyEdge(Point2d point1, Point2d point2)
    {
        Start = point1;
        End = point2;
    }

    public static bool operator ==(TopologyEdge edge1, TopologyEdge edge2)
        => edge1.Start == edge2.Start && edge1.End == edge2.End ||
           edge1.Start == edge2.End && edge1.End == edge2.Start;

    /// <summary>
    /// This is the De Morgan negation of ==, so for any pair exactly one of the two operators is
    /// true.
    /// </summary>
    public static bool operator !=(TopologyEdge edge1, TopologyEdge edge2)
        => (edge1.Start != edge2.Start || edge1.End != edge2.End) &&
            (edge1.Start != edge2.End || edge1.End != edge2.Start);

    public override bool Equals(object obj)
    {
        if (!(obj is TopologyEdge)) return false;
        var edge = (TopologyEdge)obj;
        return this == edge;
    }

    public bool IsSameSegment(TopologyEdge another)
        => this == another;

    /// <summary>
    /// The sum does not depend on order, so reversed edges that compare equal also get the same
    /// hash.
    /// </summary>
    public override int GetHashCode()
        => Start.GetHashCode() + End.GetHashCode();
}
