using Autodesk.Revit.DB;

/// <summary>
/// Geometry checks on lines.
/// </summary>
internal static partial class GeometryHelper
{
    /// <summary>
    /// Intersects two lines (bound or unbound) that lie in one plane; false when they are parallel,
    /// skew, or when the crossing lies outside a bound line.
    /// </summary>
    public static bool TryGetIntersection(Line first, Line second, out XYZ intersection, double tolerance)
    {
        intersection = null;
        XYZ p = first.Origin, d1 = first.Direction, q = second.Origin, d2 = second.Direction;
        XYZ normal = d1.CrossProduct(d2);
        double denominator = normal.DotProduct(normal);
        if (denominator < tolerance * tolerance)
            return false;
        XYZ between = q - p;
        if (System.Math.Abs(between.DotProduct(normal)) > tolerance * System.Math.Sqrt(denominator))
            return false;
        double t = between.CrossProduct(d2).DotProduct(normal) / denominator;
        double s = between.CrossProduct(d1).DotProduct(normal) / denominator;
        if (first.IsBound && (t < -tolerance || t > first.Length + tolerance))
            return false;
        if (second.IsBound && (s < -tolerance || s > second.Length + tolerance))
            return false;
        intersection = p + d1 * t;
        return true;
    }
}
