namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// User's answer when an elevation is not valid.
    /// </summary>
    internal enum InValidElevationResult
    {
        Cancel = 0,
        AdjustOffset = 1,
        Exclude = 2,
        // Named by the callers; the enum lacked them.
        BrokenElements = 3,
        ElementsDeleted = 4,
        ElementsKept = 5
    }
}
