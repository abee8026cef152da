namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// How a pick changes the highlighted set: by the current highlight action, or always inverting.
    /// </summary>
    public enum MainSelectionMode
    {
        Various,
        AlwaysInvert
    }
}
