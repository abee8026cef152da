namespace CutFillCalculation
{
    /// <summary>
    /// Unit factors of the calculation (Revit works in feet).
    /// </summary>
    internal static class UnitConversion
    {
        /// <summary>One millimetre in feet.</summary>
        public const double FtToMm = 1 / 304.8;
    }
}
