namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of unit values, length or slope.
    /// </summary>
    internal enum InternalUnitType
    {
        Length = 0,
        Slope = 1
    }
}
