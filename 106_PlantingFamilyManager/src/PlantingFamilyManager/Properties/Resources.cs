namespace PlantingFamilyManager.Properties
{
    /// <summary>
    /// The manager's resources, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class Resources
    {
        public static string BorderMainRegionForPlantingItemsText => "BorderMainRegionForPlantingItemsText";
        public static string CanopyMainRegionText => "CanopyMainRegionText";
        public static string CanopyRegionText => "CanopyRegionText";
        public static string FigureRegionText => "FigureRegionText";
        public static string PathBrowserItem => "PathBrowserItem";
        public static string StringLevel => "StringLevel";
        public static string Stringthreed => "Stringthreed";
        public static string TrGetDimensions => "TrGetDimensions";
        public static string TrGrpGetDimensions => "TrGrpGetDimensions";
    }
}
