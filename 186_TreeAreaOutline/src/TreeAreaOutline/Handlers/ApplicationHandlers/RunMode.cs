namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// Normal keeps the window open after the outlines are made; ToFinish ends the session after them.
    /// </summary>
    public enum RunMode
    {
        Normal,
        ToFinish
    }
}
