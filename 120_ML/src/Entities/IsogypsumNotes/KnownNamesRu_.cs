namespace ML.Entities.IsogypsumNotes
{
    /// <summary>
    /// Elevation bases measured from the model's zero; the ribbon reads the stored base under the
    /// same names.
    /// </summary>
    public static class KnownNamesRu_
    {
        public const string Слой = "None";

        public const string Услоное = "Самая низкая";
    }
}
