namespace updtr
{
    /// <summary>
    /// Whether this session has launched the updater executable: the download window sets it, and
    /// shutdown reads it to decide whether the updater still has to be run.
    /// </summary>
    public static class clPermitionToNewVersion
    {
        public static bool isUpdtrExecLaunched;
    }
}
