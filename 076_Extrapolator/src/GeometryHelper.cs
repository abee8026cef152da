/// <summary>
/// The distance under which two points count as the same point.
/// </summary>
internal static partial class GeometryHelper
{
    public const double Tolerance = 1e-9;
}
