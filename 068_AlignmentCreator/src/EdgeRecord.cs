internal readonly partial struct EdgeRecord
{
    public readonly Point2 start;
    public readonly Point2 end;
    /// <summary>
    /// EdgeFilter decides from this kind whether to keep the edge, testing the midpoint of start
    /// and end.
    /// </summary>
    public readonly EdgeKind kind;

    public EdgeRecord(Point2 start, Point2 end, EdgeKind kind)
    {
        this.start = start;
        this.end = end;
        this.kind = kind;
    }
}
