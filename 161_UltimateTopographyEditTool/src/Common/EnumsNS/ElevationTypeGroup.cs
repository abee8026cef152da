namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Splits elevation origins into absolute ones and levels.
    /// </summary>
    internal enum ElevationTypeGroup
    {
        Absolute = 0,
        Levels = 1
    }
}
