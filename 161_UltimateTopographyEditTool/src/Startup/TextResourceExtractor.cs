namespace UltimateTopographyEditTool.Startup
{
    /// <summary>
    /// The tool's own texts by key. No text resource of the user's language is shipped here, so
    /// each key gives its name, as the translator does for the tool's other texts.
    /// </summary>
    internal static class TextResourceExtractor
    {
        public static string GetString(Languages key) => key.ToString();
    }
}
