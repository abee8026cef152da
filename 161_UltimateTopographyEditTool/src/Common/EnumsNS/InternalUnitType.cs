namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of unit values, length or slope.
    /// </summary>
    internal enum InternalUnitType
    {
        Length = 0,
        Slope = 1,
        // Named by the callers; the enum lacked them.
        AbsoluteElevation = 2,
        DECIMAL_FEET = 3,
        DecimalFeet = 4,
        Distance = 5
    }
}
