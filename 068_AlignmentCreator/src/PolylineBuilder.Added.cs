using System.Collections.Generic;

/// <summary>
/// What 158's RegionBuilder reads of a shape (there it is named Shape): the outline, and the holes,
/// breaklines and marker points, which stay null until given.
/// </summary>
internal sealed partial class PolylineBuilder
{
    private void Initialize(List<Point2> vectorList)
    {
        sourcePoints = vectorList;
    }

    public List<Point2> GetSourcePoints() => sourcePoints;

    public List<List<Point2>> GetPolylines() => polylines;

    public List<(Point2, Point2)> GetEdges() => edges;

    public List<Point2> GetBreakPoints() => breakPoints;
}
