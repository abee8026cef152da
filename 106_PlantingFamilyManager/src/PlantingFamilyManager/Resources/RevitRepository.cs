namespace PlantingFamilyManager
{
    /// <summary>
    /// The manager's transaction names, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class RevitRepository
    {
        public static string TransactionNameSpellingCorrecter => "TransactionNameSpellingCorrecter";
    }
}
