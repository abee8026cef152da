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
        AddToHighlighted = 3,
        // Named by the callers; the enum lacked them.
        Add = 4,
        AddPoints = 5,
        Highlight = 6,
        NoHighlight = 7,
        NotHighlight = 8,
        Remove = 9,
        Selection = 10,
        SetActual = 11
    }
}
