namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// User's answer when an elevation is not valid.
    /// </summary>
    internal enum InValidElevationResult
    {
        Cancel = 0,
        AdjustOffset = 1,
        Exclude = 2
    }
}
