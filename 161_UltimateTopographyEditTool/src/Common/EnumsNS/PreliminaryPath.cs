namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Chooses the minimum or maximum preliminary path.
    /// </summary>
    internal enum PreliminaryPath
    {
        Min = 0,
        Max = 1
    }
}
