namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// How the hosts are found: picked by the user, or every host that the active view shows.
    /// </summary>
    public enum SelectionMode
    {
        AlignToSelectedElements,
        FindMyHost
    }
}
