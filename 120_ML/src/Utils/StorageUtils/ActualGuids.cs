using ML.Entities;

namespace ML.Utils.StorageUtils
{
    /// <summary>
    /// The storages' ids from the 2024 host on: the elevation notes, the stored cross lines and their
    /// additional data.
    /// </summary>
    public static class ActualGuids
    {
        public const string IsogypsumElevationTextNote = ElementStoragePlugin.SchemaGuidELEVATION;

        public const string DataStorageCrossLine = ElementStoragePlugin.SchemaGuidCrosslines;

        public const string DataStorageForTextForReferencePlane = ElementStoragePlugin.SchemaGuidAdditionalCrosslines;
    }
}
