/// <summary>
/// Static class that keeps a single private static tolerance of 0.001.
/// </summary>
internal static class CurveGeometry
{
    private static double Tolerance = 0.001;
}
