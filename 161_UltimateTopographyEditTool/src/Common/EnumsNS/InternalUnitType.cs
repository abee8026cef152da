namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of unit values, length or slope.
    /// </summary>
    internal enum InternalUnitType
    {
        Length = 0,
        Slope = 1,
        // The lengths the windows name otherwise (elevations, distances, decimal feet): the units
        // converter formats and parses them as lengths.
        AbsoluteElevation = Length,
        DECIMAL_FEET = Length,
        DecimalFeet = Length,
        Distance = Length,
        Angle = 2
    }
}
