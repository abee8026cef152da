namespace ColorAnalyseCommonSchemas
{
    /// <summary>
    /// Fixed names and values of the colour analysis. The first commit holds no values for the
    /// language folder and file names: each stands for itself (a missing language file leaves the
    /// English texts).
    /// </summary>
    public static class Constants
    {
        public const string ConnectorsDirectoryName = "ConnectorsDirectoryName";

        /// <summary>The failure posted when hidden elements were left out of an analysis.</summary>
        public const string FailureDefinitionGuidString = "5e0f4d3c-8a2b-4d6e-9f10-7c3b2a1d0e94";

        public const string LanguageDirectory = "LanguageDirectory";

        public const string LanguageFile = "LanguageFile";

        public static class ElementsConstants
        {
            /// <summary>A material name can't hold a backslash: it becomes a slash, as the colons do.</summary>
            public const string Forbidden = "\\";

            public const string Substitute = "/";
        }

        public static class Initializer
        {
            /// <summary>Joins the parts of an analysis material's name.</summary>
            public const string DefaultFillSchemaNameDelimiter = "_";
        }
    }
}
