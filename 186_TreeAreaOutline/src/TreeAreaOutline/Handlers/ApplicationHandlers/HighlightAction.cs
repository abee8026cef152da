namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// What a pick does to the highlighted set.
    /// </summary>
    public enum HighlightAction
    {
        HighlightNew,
        AddToHighlighted,
        Invert,
        Unhighlight
    }
}
