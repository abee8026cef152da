namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Chooses the minimum or maximum preliminary path.
    /// </summary>
    internal enum PreliminaryPath
    {
        Min = 0,
        Max = 1,
        // Named by the callers; the enum lacked them.
        Longest = 2,
        Shortest = 3
    }
}
