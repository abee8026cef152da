namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// The pick running now, or the one asked for next.
    /// </summary>
    public enum SelectionMode
    {
        Intermediate,
        PickObject,
        PickByRectangle,
        SelectAllRegions
    }
}
