namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The storage fields of the mix attributes and of the chosen mix tag, as ParameterUtils reads them.
    /// </summary>
    public static class CustomUIKeys
    {
        public const string CustomMixParameterKey = Constants.JSON_PLANTING_MIX_PARAMETERS;
        public const string CustomMixTagKey = Constants.JSON_MIX_TAG;
    }
}
