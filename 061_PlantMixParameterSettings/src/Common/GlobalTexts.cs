using PlantMixParameterSettings.ParametersBL;

namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The stored type texts of the mix attributes (as Main writes them, the name of the
    /// parameter's GlobalType) by which the window restores its rows.
    /// </summary>
    public static class GlobalTexts
    {
        public static readonly string Family = GlobalType.Custom.ToString();
        public static readonly string Instance = GlobalType.None.ToString();
        public static readonly string Type = GlobalType.General.ToString();
    }
}
