/*
 * Holds the GUID strings used as extensible storage and related identifiers. Most keys come in
 * pairs: an unsuffixed value and a _2024 counterpart. ForStorageUpdate2024 parses the four
 * range-storage pairs and hands them on as old-to-new mappings.
 */
namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{
    /// <summary>
    /// Перечень GUID, используемых расширяемыми хранилищами.
    /// </summary>
    public static class ProjectGuid
    {
        public static string SimpleSlopeRangeStorageGuid_2024 => "6FC2047D-935A-4045-B2CA-E1ACCA543A19";
        public static string FullSlopeRangeStorageGuid_2024 => "427bb0e7-6917-477c-9cb1-c92c362d36cb";
        public static string MultiTypesRangeStorage_2024 => "B22BA4DE-0665-45CF-A05D-75545B54D44A";
        public static string RangeLegendSettingsStorageGuid_2024 => "e08cab32-71d6-4ad3-8772-09a7c020e49e";


        /// <summary>
        /// These strings are parsed only where they are used, with Guid.Parse or new Guid, so a
        /// malformed value fails at that point. RangeLegendSettingsStorage builds its schema from
        /// the unsuffixed RangeLegendSettingsStorageGuid.
        /// </summary>
        public static string SimpleSlopeRangeStorageGuid => "6FC2047D-935A-4045-B2CA-E1ACCA543A18";
        public static string FullSlopeRangeStorageGuid => "427bb0e7-6917-477c-9cb1-c92c362d36ca";
        public static string MultiTypesRangeStorage => "B22BA4DE-0665-45CF-A05D-75545B54D44B";
        public static string RangeLegendSettingsStorageGuid => "e08cab32-71d6-4ad3-8772-09a7c020e49f";

        /// <summary>
        /// These three have no _2024 counterpart and do not appear in ForStorageUpdate2024's list.
        /// </summary>
        public static string DirectShapeDeleteUpdaterGuid => "8FC5054F-6CDF-4ba0-B406-B745437378F2";
        public static string DeleteDirectShapeWarningMessageGuid => "0403b49d-c1c7-4af3-a82c-e9ef3e1c4592";
        public static string DefaultSettingsWarningMessageGuid => "A23D94EF-DEA9-43f2-A368-D781680292B7";
    }
}
