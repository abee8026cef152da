namespace DisperseElementsNew.Dir.LanguageHelper
{
    /// <summary>
    /// Shared texts of the scatter windows; the language file that holds them is not shipped, so each
    /// comes back as its key.
    /// </summary>
    public static class LangItem
    {
        public static string NA => nameof(NA);
    }
}
