namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// The pick the loop runs next.
    /// </summary>
    public enum PostAction
    {
        StartPickObjectSelection,
        StartRectangleSelection,
        PreHighlightNextSet
    }
}
