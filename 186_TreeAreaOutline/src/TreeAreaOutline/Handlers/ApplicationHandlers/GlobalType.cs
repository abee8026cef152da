namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// Whether the session goes on or ends.
    /// </summary>
    public enum GlobalType
    {
        Run,
        Exit
    }
}
