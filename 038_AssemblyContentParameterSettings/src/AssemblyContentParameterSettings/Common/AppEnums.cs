namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// Enums of the storage.
    /// </summary>
    public static class AppEnums
    {
        /// <summary>
        /// Which extensible storage a read or write targets: the settings of this add-in, or the
        /// assembly data that the planting tools write.
        /// </summary>
        public enum StorageMode
        {
            AsmblContParameter,
            Assembly,
            LineScatterAsmbl,
            AreaScatterAsmbl,
            PlantingRegionAssemblyRead,
            PlantingRegionRead
        }
    }
}
