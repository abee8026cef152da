namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Direction of travel, forward or backward.
    /// </summary>
    internal enum Direction
    {
        Forward = 0,
        Backward = 1,
        // Named by the callers; the enum lacked them.
        Direct = 2,
        Reverted = 3
    }
}
