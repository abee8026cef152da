/*
 * Holds a 2D line as a position point and a direction vector, both stored as given, with no
 * normalizing.
 */
namespace AlignmentCreator.Others.MinimumBoundingBox;

public class Line2d
{
    public Line2d(Vector2d position, Vector2d direction)
    {
        Position = position;
        Direction = direction;
    }

    public Vector2d Position { get; set; }
    public Vector2d Direction { get; set; }
}
