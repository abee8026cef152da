namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The system family of the planting mix floor types.
    /// </summary>
    public static class CommonFamilies
    {
        public const string PlantingMix = "Floor";
    }
}
