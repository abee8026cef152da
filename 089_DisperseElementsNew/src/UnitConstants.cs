internal static partial class UnitConstants
{
    /// <summary>
    /// Feet in one millimeter, that is 1 / 304.8.
    /// </summary>
    public static double FeetPerMillimeter = 0.0032808398950131233;
    public static double Tolerance = 0.0026;
    public static double SmallOffset = 0.01;
    public static double UnitScale = 1d;
    public static int DecimalPlaces = 6;
    public static double Precision = 1e-06;
    public static double MinimumSize = 0.1;
    /// <summary>
    /// Feet in one meter; DisperseSettings uses it as a one-meter default.
    /// </summary>
    public static double MetersToFeet = 3.28084;
}
