namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Categories listed in the filter window.
    /// </summary>
    internal enum FilterWindowCategories
    {
        InternalPoints = 0,
        BorderPoints = 1,
        SplitLines = 2,
        // The locked points, a row of the filter window.
        BlockedPoints = 3
    }
}
