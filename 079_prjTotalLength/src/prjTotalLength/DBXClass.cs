namespace prjTotalLength
{
    /// <summary>
    /// The total-length tool's shared values: the registry value under the tool's settings key that
    /// holds the user's language, the language that takes the English path, the suffix the licence
    /// check gets when nothing was measured, the line break of the result message, and the translator.
    /// </summary>
    internal static class DBXClass
    {
        public const string RegPath = "Language";

        public const string lanEnglish = "English";

        public const string lanPath = "\\Language";

        public const string vbCrLf = Microsoft.VisualBasic.Constants.vbCrLf;

        /// <summary>The loader's translator (one per process, from the language file beside the add-in).</summary>
        public static MultiLan.MultiLan GetTransLator()
        {
            return TranslationHelper.GetTranslator();
        }
    }
}
