namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The separators offered between a mix's values on one line.
    /// </summary>
    public static class UnitSeparators
    {
        public const string Coma = "\"";
        public const string Line = "-";
        public const string Enter = "_";
    }
}
