/// <summary>
/// Shared mutable numeric settings. MillimetreToFoot equals 1/304.8, since a foot is 304.8 mm, and
/// MetreToFoot is a rounded 3.28084.
/// </summary>
static class UnitConstants
{
    public static double MillimetreToFoot = 0.0032808398950131233;
    public static double ScatterSpacingFactor = 0.0026;
    public static double Tolerance = 0.01;
    public static double UnitScale = 1d;
    public static int PrecisionDigits = 6;
    public static double ComparisonEpsilon = 1e-06;
    public static double DefaultStep = 0.1;
    public static double MetreToFoot = 3.28084;
}
