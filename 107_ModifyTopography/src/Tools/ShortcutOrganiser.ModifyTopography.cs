namespace ShortcutManager.ShortcutOrganiserNS
{
    /// <summary>
    /// The shortcut the topography modifier sends when its window closes: the host's cancel of the
    /// edit mode it left open (sent as the topography tool's other shortcuts are).
    /// </summary>
    public static partial class ShortcutOrganiser
    {
        public static void SendCancelEditModeShortCut() => SendShortCut("Cancel Edit Mode");
    }
}
