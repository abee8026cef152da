namespace ML.Services.Implementation
{
    /// <summary>
    /// The document's stored tool options (ClDataStorage fields), which the options bar writes: the
    /// elevation notes' text type, the colour of changed contours and whether check elevations are made.
    /// </summary>
    public static class RevitIsogypsumToolsOptionsStorageStringConstants
    {
        public const string PREFIX_DATA_STORAGE = "isogypsumsElevationTextType";

        public const string COLOR_DATA_STORAGE = "isogypsumsElevationCheckColor";

        public const string CHECK_ELEVATIONS_DATA_STORAGE = "isogypsumsWithElevationCheck";
    }
}
