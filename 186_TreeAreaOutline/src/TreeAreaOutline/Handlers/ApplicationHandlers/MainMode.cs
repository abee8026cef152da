namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// Start while nothing is highlighted, PickPoints once something is.
    /// </summary>
    public enum MainMode
    {
        Start,
        PickPoints
    }
}
