/*
 * Identifies an undirected edge by its two 2D endpoints, so an edge and its reverse compare equal
 * and hash alike; this lets it serve as a dictionary or set key for shared edges.
 */
using CGALDotNetGeometry.Numerics;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal struct EdgeKey
{
    public Point2d firstPoint;
    public Point2d secondPoint;

    public EdgeKey(Point2d first, Point2d second)
    {
        firstPoint = first;
        secondPoint = second;
    }

    /// <summary>
    /// Matches in either order: (A,B) equals (B,A), while (A,B) and (A,C) differ unless B equals C.
    /// </summary>
    public static bool operator ==(EdgeKey left, EdgeKey right)
        => (left.firstPoint == right.firstPoint && left.secondPoint == right.secondPoint)
        || (left.firstPoint == right.secondPoint && left.secondPoint == right.firstPoint);

    public static bool operator !=(EdgeKey left, EdgeKey right)
        => !(left == right);

    public override bool Equals(object obj)
    {
        if (obj is EdgeKey other)
        {
            return this == other;
        }
        return false;
    }

    /// <summary>
    /// Adding the two endpoint hashes gives the same value for (A,B) and (B,A), which keeps hashing
    /// consistent with the order-free equality above.
    /// </summary>
    public override int GetHashCode()
        => firstPoint.GetHashCode() + secondPoint.GetHashCode();
}
