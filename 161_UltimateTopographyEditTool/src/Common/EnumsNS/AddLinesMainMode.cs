namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Choice between smart points and custom settings for adding lines.
    /// </summary>
    internal enum AddLinesMainMode
    {
        SmartPoint = 0,
        CustomSettings = 1,
        // Named by the callers; the enum lacked them.
        SeveralLines = 2,
        StandardOptions = 3
    }
}
