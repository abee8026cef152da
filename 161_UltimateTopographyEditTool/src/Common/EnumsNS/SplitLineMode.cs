namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether split lines follow the surface or use absolute elevations.
    /// </summary>
    internal enum SplitLineMode
    {
        AlongSurface = 0,
        Absolute = 1,
        // Named by the callers; the enum lacked them.
        InterpolationBetweenCrossPoints = 2,
        Original = 3,
        Relative = 4
    }
}
