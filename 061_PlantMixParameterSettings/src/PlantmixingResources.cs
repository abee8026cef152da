namespace PlantMixParameterSettings
{
    /// <summary>
    /// The tool's hidden texts: they are not shipped, so each comes back as its key.
    /// </summary>
    internal static class PlantmixingResources
    {
        public static string FType671 => "FType671";
    }
}
