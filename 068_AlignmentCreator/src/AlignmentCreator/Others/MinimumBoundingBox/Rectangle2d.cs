using System.Collections.Generic;

namespace AlignmentCreator.Others.MinimumBoundingBox;

/// <summary>
/// Axis-aligned rectangle between two opposite corners.
/// </summary>
public class Rectangle2d
{
    public Rectangle2d(Vector2d min, Vector2d max)
    {
        Min = min;
        Max = max;
    }

    public Vector2d Min { get; }
    public Vector2d Max { get; }

    /// <summary>
    /// The corners counterclockwise from Min: (minX, minY), (maxX, minY), (maxX, maxY), (minX, maxY).
    /// </summary>
    public List<Vector2d> Points => new List<Vector2d>
    {
        new Vector2d(Min.X, Min.Y),
        new Vector2d(Max.X, Min.Y),
        new Vector2d(Max.X, Max.Y),
        new Vector2d(Min.X, Max.Y)
    };

    public double Area()
    {
        return (Max.X - Min.X) * (Max.Y - Min.Y);
    }
}
