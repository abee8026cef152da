namespace ML.Entities.IsogypsumNotes
{
    /// <summary>
    /// Schemas of the elevation notes and of the contours they belong to; the first commit holds no ids
    /// for them, so these are the program's own.
    /// </summary>
    public static class SchemaGuids
    {
        /// <summary>An elevation note's elevation and the identity of its contour.</summary>
        public const string IsogypsumElevation = "44fb0a9d-b82e-441f-98eb-df5d798eb259";

        /// <summary>A contour's identity, which its notes carry.</summary>
        public const string IsogypsumElevationIsogypsumIdentity = "31fc984b-74c0-4d1c-b89e-6d7b09a29729";

        /// <summary>The base an elevation note's value is measured from.</summary>
        public const string IsogypsumElevationTextNoteElevationBase = "28528f5d-1411-4437-b15e-d2346ca12d4b";
    }
}
