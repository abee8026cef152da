using PlantMixParameterSettings.ParametersBL;

namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// The keys under which the general parameters are stored in the mix settings, the type text of
    /// an instance (general) parameter, the default separator and the storage field of the mixes.
    /// </summary>
    public static class EntityCommon
    {
        public const string CoverageKey = "Coverage";
        public const string DensityKey = "Density";
        public const string SpacingKey = "Spacing";
        public const string MarkKey = "Family";
        public const string TypeKey = "Type";
        public const string DescriptionKey = "Description";
        public const string CostKey = "Cost";
        public const string TypeCommentsKey = "TypeComments";
        public const string TypeMarkKey = "TypeMark";
        /// <summary>The type text that Main stores for an instance parameter of the general list.</summary>
        public const string InstanceKey = nameof(GlobalType.General);
        public const string Semicolon = "; ";
        /// <summary>The mixes (planting groups) are kept in the first table field of the schema.</summary>
        public const string PlantingMixPlantsKey = Constants.JSON_TABLES + "0";
    }
}
