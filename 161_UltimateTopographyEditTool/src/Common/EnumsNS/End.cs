namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Identifies the start or end of a curve or sequence.
    /// </summary>
    internal enum End
    {
        Start = 0,
        End = 1,
        // Named by the callers; the enum lacked them.
        Begin = 2
    }
}
