namespace ML.Entities.IsogypsumNotes
{
    /// <summary>
    /// Names of the elevation note schemas (SchemaGuids).
    /// </summary>
    public static class ExtensibleStorageSchemaNames
    {
        public const string IsogypsumElevationTextNote = "IsogypsumElevationTextNoteStorage";

        public const string IsogypsumIdentity = "IsogypsumIdentityStorage";

        public const string IsogypsumElevationTextNoteElevationBase = "DataStorageForIsogypsumElevationTextNote";
    }
}
