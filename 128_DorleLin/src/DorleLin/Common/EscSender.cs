namespace DorleLin.Common
{
    /// <summary>
    /// Who ended the running pick with Esc: the user, or the settings window's cancel, close,
    /// apply or colour change.
    /// </summary>
    public enum EscSender
    {
        User,
        Cancel,
        Close,
        Apply,
        ChangeSelectionColor
    }
}
