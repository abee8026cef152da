/*
 * Holds a plan polyline as its points, the consecutive point pairs between them, its bend anchors
 * and a closed flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// 折れ線の情報
/// </summary>
internal sealed class PolylineData
{
    public List<(Point, Point)> Segments = new List<(Point, Point)>();
    public List<Point> Points = new List<Point>();
    public List<PointAnchor> Bends = new List<PointAnchor>();
    public bool IsClosed = false;

    public PolylineData()
    {
    }

    public PolylineData(IEnumerable<Point> points, bool isClosed)
    {
        Points = points.ToList();
        IsClosed = isClosed;
        // Each point is joined only to the next, so no closing segment is added here even when
        // isClosed is true; three points give two segments, and an empty point list makes Range
        // throw on a count of -1.
        Segments = Enumerable.Range(0, Points.Count - 1).Select(CreateSegment).ToList();
    }

    private (Point, Point) CreateSegment(int index)
    {
        return (Points[index], Points[index + 1]);
    }
}
