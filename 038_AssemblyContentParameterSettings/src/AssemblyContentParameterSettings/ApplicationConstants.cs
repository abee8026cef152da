namespace AssemblyContentParameterSettings
{
    /// <summary>
    /// Fixed values of the add-in: where its translation file lies and the texts it compares with.
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>Folder of the translation files, two folders above the add-in assembly.</summary>
        public const string TRANSMULTILANGPATH = "MultiLanguage";

        /// <summary>Extension of the translation file.</summary>
        public const string TRANSLATIONFILEEXTENIONSION = ".json";

        /// <summary>The text a false flag is stored as (bool.ToString()).</summary>
        public const string FALSESTRING = "False";

        /// <summary>The developer's contact, added to the error message.</summary>
        public const string DEVEXTENTION = " support@company.example ";
    }
}
