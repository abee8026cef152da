namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names
internal static class UnitConstants
{
    // Один миллиметр, в футы
    public static double FeetPerMillimeter = 0.0032808398950131233;
    /// <summary>
    /// Values here are in feet, the API's internal length unit.
    /// </summary>
    public static double Tolerance = 0.0026;
    public static double UnitScale = 1d;
    public static int DecimalPlaces = 6;
    public static double Epsilon = 1e-06;
    public static double MinSpacing = 0.1;

    // Один метр, в футы
    public static double MetersToFeet = 3.28084;
}
