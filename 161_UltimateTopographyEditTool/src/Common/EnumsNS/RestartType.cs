namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Reason for a restart; Undefined is the default.
    /// </summary>
    internal enum RestartType
    {
        Undefined = 0,
        ReconsiderSketch = 1,
        EditSketch = 2,
        EditType = 3
    }
}
