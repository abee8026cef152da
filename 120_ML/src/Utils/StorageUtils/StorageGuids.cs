namespace ML.Utils.StorageUtils
{
    /// <summary>
    /// The storages' ids before the 2024 host (ForStorageUpdate2024 moves their data to ActualGuids);
    /// the first commit holds none, so these are the program's own.
    /// </summary>
    public static class StorageGuids
    {
        public const string IsogypsumElevationTextNote = "735dca45-9920-4546-ac48-765386528086";

        public const string DataStorageCrossLine = "e1198d06-7831-43e4-afdd-e0d97c25e186";

        public const string DataStorageForTextForReferencePlane = "068fced2-2b93-4de3-8845-722c0745e11c";
    }
}
