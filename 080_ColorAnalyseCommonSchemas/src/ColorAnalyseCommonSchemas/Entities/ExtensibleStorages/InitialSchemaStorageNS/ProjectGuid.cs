/*
 * Holds schema and identifier GUIDs as strings. Each property returns the same literal on every
 * read, and callers parse them with new Guid where needed.
 */
namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{
    public static class ProjectGuid
    {
        /// <summary>
        /// The _2024 entries are the current schema GUIDs and the unsuffixed ones are their
        /// predecessors, paired in ForStorageUpdate2024. Guid parsing ignores case, so this
        /// upper-case entry parses like the rest.
        /// </summary>
        public static string SimpleSlopeRangeStorageGuid_2024 => "0DDE2056-E162-42C6-97D2-FD897F6BFCFE";

        public static string FullSlopeRangeStorageGuid_2024 => "7518e9ff-f4a3-40a4-988c-2c983f7c63c3";

        public static string MultiTypesRangeStorage_2024 => "5018faf7-1f5f-4bcf-95f8-9586abbea6d1";

        public static string RangeLegendSettingsStorageGuid_2024 => "5b39fd0b-aaf1-4b3c-9d1f-3809346db991";

        public static string SimpleSlopeRangeStorageGuid => "dc76d4e0-5f0f-458c-a38b-d11bcc125d53";

        public static string FullSlopeRangeStorageGuid => "b97e2fbf-1ba1-421a-b11b-e274e81b7fd1";

        public static string MultiTypesRangeStorage => "54d98b2c-7c9c-4588-aaa3-a8aba6b1e7d7";

        public static string RangeLegendSettingsStorageGuid => "1697bfab-dc04-4430-87f1-c92c347fc496";


        public static string DirectShapeDeleteUpdaterGuid => "a3213fa8-4b31-49d6-be7f-1e63d9d605a3";

        public static string DeleteDirectShapeWarningMessageGuid => "bc3c51d0-4796-4b85-95ed-564f115c2eab";

        public static string DefaultSettingsWarningMessageGuid => "cfce1e95-5d9a-4f88-8de8-1afa1eea746a";
    }
}
