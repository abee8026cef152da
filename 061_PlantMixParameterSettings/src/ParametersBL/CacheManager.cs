namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// The storage field of the custom family parameters that UpdateJob caches.
    /// </summary>
    public static class CacheManager
    {
        public const string ProjectCustomParameters = Constants.JSON_TABLES + "1";
    }
}
