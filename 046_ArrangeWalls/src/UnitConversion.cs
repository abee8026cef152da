static partial class UnitConversion
{
    public static double MetricTolerance = 0.0026;
    public static double UnitScale = 1.0;
    public static double MaxCoordinate = 1E7;
    /// <summary>
    /// A foot is 304.8 millimetres, so this equals 1/304.8.
    /// </summary>
    public static double FeetPerMillimetre = 0.0032808398950131233;
}
