namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Vertical direction; Undefined is the default.
    /// </summary>
    internal enum VerticalDirection
    {
        Undefined = 0,
        Up = 1,
        Down = 2,
        // Named by the callers; the enum lacked them.
        Negative = 3,
        None = 4
    }
}
