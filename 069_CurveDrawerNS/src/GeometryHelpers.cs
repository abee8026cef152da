/// <summary>
/// Exposes one public, mutable static tolerance value, initially 0.0026.
/// </summary>
internal static class GeometryHelpers
{
    public static double tolerance = 0.0026;
}
