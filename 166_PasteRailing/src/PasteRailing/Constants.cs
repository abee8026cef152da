namespace PasteRailing
{
    /// <summary>
    /// The fixed id of the older railing journal's schema, which StorageSubstituteManager looks for to move its data.
    /// </summary>
    public static class Constants
    {
        public const string RailingJournal = "1a485fc1-f473-412e-a6b4-d65c7fb7678a";
    }
}
