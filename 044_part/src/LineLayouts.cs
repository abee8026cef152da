internal sealed partial class LineLayouts
{
    public enum LinePosition
    {
        TopLine = 0,
        LeftLine = 1,
        RightLine = 2,
        BottomLine = 3,
    }

    /// <summary>
    /// Start and End are also cast to int and used as segment indexes when picking an edge line, so
    /// None stays negative.
    /// </summary>
    public enum ExtensionSide
    {
        None = -1,
        Start = 0,
        End = 1,
    }
}
