namespace PlantMixParameterSettings
{
    /// <summary>
    /// The tool's storage schema (its GUID, name and fields) and the place of its language file.
    /// </summary>
    public static class Constants
    {
        public const string AUXILIARIES = "Auxiliaries";
        public const string MULTILANG_JSON_FILE = "_multilanguage.json";
        public const string MY_CUSTOM_EXTENSIBLE_STORAGE_KEY = "5f0b2d1e-8c3a-4b6e-9d7f-2a4c6e8b0d13";
        public const string PLANTING_MIX_PARAMETERS = "PlantingMixParameters";
        public const string JSON_PLANTING_MIX_PARAMETERS = "PMP_MixParametersKeys";
        public const string JSON_MIX_TAG = "PMP_MixTagSelected";
        public const string JSON_CURRENT_STATE_FOR_EDIT_TAG = "PMP_CurrentStateForEditTag";
        public const string JSON_TABLES = "PMP_Table";
    }
}
