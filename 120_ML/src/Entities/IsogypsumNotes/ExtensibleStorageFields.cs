namespace ML.Entities.IsogypsumNotes
{
    /// <summary>
    /// Field names of the elevation note schemas (SchemaGuids).
    /// </summary>
    public static class ExtensibleStorageFields
    {
        public const string IsogypsumElevationInternal = "Elevation";

        /// <summary>
        /// The note's contour identity; the model curve updater reads it as "Guid".
        /// </summary>
        public const string IsogypsumElevationIsogypsumIdentity = "Guid";

        public const string IsogypsumIdentity = "IsogypsumIdentity";

        public const string IsogypsumNoteElevationBase = "ElevationBaseId";

        public const string SymbolId = nameof(SymbolId);

        public const string NumberSymbol = nameof(NumberSymbol);

        public const string ElevationMarkNumberFull = nameof(ElevationMarkNumberFull);

        public const string ElevationMarkNumberShort = nameof(ElevationMarkNumberShort);

        public const string ElevationMarkBarNumberFull = nameof(ElevationMarkBarNumberFull);

        public const string ElevationMarkBarNumberShort = nameof(ElevationMarkBarNumberShort);

        public const string ElevationMarkLetterFull = nameof(ElevationMarkLetterFull);

        public const string ElevationMarkLetterShort = nameof(ElevationMarkLetterShort);

        public const string ElevationMarkBarLetterFull = nameof(ElevationMarkBarLetterFull);

        public const string ElevationMarkBarLetterShort = nameof(ElevationMarkBarLetterShort);
    }
}
