namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS
{
    /// <summary>
    /// The names ResourceFactory builds its resource and file names from: manifest resources are
    /// named after the assembly's root namespace, files go to a temp folder named after the tool,
    /// and every host version above 2022 shares the 2024 line family.
    /// </summary>
    internal static class CommonConstants
    {
        public const char Dot = '.';
        public const string Underscore = "_";
        public const string FamilyExtention = ".rfa";
        public const string Version2024 = "2024";
        public const string PluginName = "UltimateTopographyEditTool";
        public const string ResourcePrefix = PluginName + ".";
    }
}
