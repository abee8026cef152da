namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// Who sent the Esc that ended a pick: the window cancelling it, the user, or a change of the main mode.
    /// </summary>
    public enum EscSender
    {
        Cancel,
        User,
        ChangeMainMode
    }
}
