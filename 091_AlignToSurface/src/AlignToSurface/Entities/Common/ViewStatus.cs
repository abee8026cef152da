namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// Whether the selection window is open: a pick cancelled while it is open clears the picks and goes on.
    /// </summary>
    public static class ViewStatus
    {
        public static bool IsWindowActive { get; set; }
    }
}
