namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The storage fields that the settings window reads back.
    /// </summary>
    public static class GlobalParameters
    {
        public const string PlantMixParameter = Constants.JSON_PLANTING_MIX_PARAMETERS;
        public const string PlUniqueMixIdParameter = Constants.JSON_MIX_TAG;
        public const string JsonCurrentStateForEditTag = Constants.JSON_CURRENT_STATE_FOR_EDIT_TAG;
    }
}
