namespace InsertCivilData.Common
{
    /// <summary>
    /// Node names of the superelevation file's cross-section list (RoadwayCrossSectionCollector):
    /// CrossSections/CrossSection groups, one per alignment, and the DElAttribute components of a
    /// station.
    /// </summary>
    internal static class LandXmlNodeNames
    {
        public const string CrossSections = "CrossSections";
        public const string CrossSection = "CrossSection";
        public const string DElAttribute = "DElAttribute";
    }
}
