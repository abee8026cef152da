namespace PlantMixParameterSettings.MultilanguageSupport
{
    /// <summary>
    /// The storage fields that Main writes.
    /// </summary>
    public static class MultiNamesModule
    {
        public const string BaseNameGroup = Common.EntityCommon.PlantingMixPlantsKey;
        public const string StorPlantingMixTag = Constants.JSON_MIX_TAG;
        public const string StorPlantingMixAttributes = Constants.JSON_PLANTING_MIX_PARAMETERS;
        public const string BaseNameCurrentState = Constants.JSON_CURRENT_STATE_FOR_EDIT_TAG;
    }
}
