namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The tool's resource strings of its result dialogs; the resource file is in no part, so each
    /// comes back as its key.
    /// </summary>
    internal static class TestsResult
    {
        public static string Info => nameof(Info);
    }
}
