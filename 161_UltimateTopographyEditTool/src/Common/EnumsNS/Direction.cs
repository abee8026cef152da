namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Direction of travel, forward or backward.
    /// </summary>
    internal enum Direction
    {
        Forward = 0,
        Backward = 1
    }
}
