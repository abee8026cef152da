namespace PasteRailing
{
    /// <summary>
    /// The name of the options schema kept on a railing (RailingOptionsStorage) and of its fields.
    /// </summary>
    public static class RailingFieldNames
    {
        public const string OptionsStorageName = "RailingOptionsStorage";

        public const string OptionsStorageJoinRailingFieldName = "JoinRailing";

        public const string OptionsStorageOffsetPathFieldName = "OffsetPath";

        public const string OptionsStorageOffsetEndFieldName = "OffsetEnd";
    }
}
