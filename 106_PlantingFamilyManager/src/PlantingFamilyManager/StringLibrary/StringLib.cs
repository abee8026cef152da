namespace PlantingFamilyManager.StringLibrary
{
    /// <summary>
    /// The manager's string table, which the first commit does not hold: each text is its key
    /// (LocalizationHelper then translates it).
    /// </summary>
    public static class StringLib
    {
        public static class StringNameList
        {
            public static KeyTexts General { get; } = new KeyTexts();

            /// <summary>A list of texts looked up by key.</summary>
            public sealed class KeyTexts
            {
                public string this[string key] => key;
            }
        }
    }
}
