namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// What ended the last pick: the user (a pick cancelled in the view), the window's buttons, its closing, or a change of mode.
    /// </summary>
    public enum Status
    {
        User,
        Ok,
        Cancel,
        Close,
        ChangeSelectionMode
    }
}
