namespace InsertCivilData
{
    /// <summary>
    /// The scale of the host's internal length unit to metres, which alignment JSON data carries (a foot is 0.3048 m).
    /// </summary>
    internal static class UnitConvert
    {
        public const double FootScaleToMeter = 0.3048;
    }
}
