namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Names of the generator's updater, stored fields and texts; the first commit holds no texts for
    /// them, so each text's name stands for itself (translated through Localizer where shown).
    /// </summary>
    public static class ResourceNames
    {
        /// <summary>The floors updater's id; the first commit holds none, so this is the program's own.</summary>
        public const string UpdaterGuid = "e8468b43-8f25-4e1f-8f39-372b5f489a14";

        public const string UpdaterName = nameof(UpdaterName);

        public const string UpdaterAdditionalInformation = nameof(UpdaterAdditionalInformation);

        /// <summary>The step a contour was made with, as the source schema stores it.</summary>
        public const string ElevationFieldName = IsogypsumSchemaFieldsName.StepName;

        public const string SelectObjectsText = nameof(SelectObjectsText);

        public const string FindLineStylesTransactionName = nameof(FindLineStylesTransactionName);
    }
}
