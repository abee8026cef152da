namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How a new selection combines with the current highlight.
    /// </summary>
    internal enum HighlightAction
    {
        Unhighlight = 0,
        HighlightNew = 1,
        Invert = 2,
        AddToHighlighted = 3
    }
}
