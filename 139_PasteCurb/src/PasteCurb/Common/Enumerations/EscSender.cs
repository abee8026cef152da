namespace PasteCurb.Common.Enumerations
{
    /// <summary>
    /// Who sent the Esc that ended the current pick.
    /// </summary>
    public enum EscSender
    {
        User,
        Radiobutton,
        Cancel,
        Apply,
        RollBack,
        ShowCurbWindow
    }
}
