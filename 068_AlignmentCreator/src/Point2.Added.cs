/// <summary>
/// The point helpers that 158's triangulation calls (there the point is named HomogeneousPoint).
/// </summary>
internal readonly partial struct Point2
{
    public static Point2 Midpoint(Point2 a, Point2 b)
    {
        return new Point2((a.X + b.X) / 2.0, (a.Y + b.Y) / 2.0);
    }

    public static double SquaredLength(Point2 v)
    {
        return v.X * v.X + v.Y * v.Y;
    }

    /// <summary>
    /// Twice the signed area of the triangle; negative when a, b, c turn clockwise.
    /// </summary>
    public static double SignedArea2(Point2 a, Point2 b, Point2 c)
    {
        return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
    }

    /// <summary>
    /// A point with no position (NaN coordinates).
    /// </summary>
    public static Point2 Undefined()
    {
        return new Point2(double.NaN, double.NaN);
    }

    public void Deconstruct(out double x, out double y)
    {
        x = X;
        y = Y;
    }
}
