namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether work starts on a new element or modifies one.
    /// </summary>
    internal enum StartCondition
    {
        New = 0,
        Modify = 1,
        // Named by the callers; the enum lacked them.
        UseSpecifiedElevation = 2
    }
}
