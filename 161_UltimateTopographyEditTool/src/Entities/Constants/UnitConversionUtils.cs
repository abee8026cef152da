namespace UltimateTopographyEditTool
{
    /// <summary>
    /// Converts lengths given in millimetres into feet, the host's internal unit.
    /// </summary>
    internal static class UnitConversionUtils
    {
        public static double MillimetersToFeet(double millimeters) => millimeters / 304.8;
    }
}
