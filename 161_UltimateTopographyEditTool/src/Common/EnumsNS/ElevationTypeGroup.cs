namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Splits elevation origins into absolute ones and levels.
    /// </summary>
    internal enum ElevationTypeGroup
    {
        Absolute = 0,
        Levels = 1,
        // Named by the callers; the enum lacked them.
        Default = 2,
        Level = 3
    }
}
