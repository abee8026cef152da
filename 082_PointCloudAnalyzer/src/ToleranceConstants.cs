/// <summary>
/// Holds a single static, writable tolerance value, initially set to 0.0026.
/// </summary>
internal static class ToleranceConstants
{
    public static double Tolerance = 0.0026;
}
