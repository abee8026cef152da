using PlantingFamilyManager.Handlers;

namespace PlantingFamilyManager.Main
{
    /// <summary>The names of the size parameters FamilyPlanSizeBL adds to a plan symbol family.</summary>
    public static partial class FamilyPlanSizeBL
    {
        /// <summary>The plan size of the symbol's main region (the type's plan size parameter).</summary>
        private const string MainRegionSizeTxt = ApplicationSettings.FamilyParameters.SizePlanParameterName;

        /// <summary>The helper parameter that the nested graphic's height follows.</summary>
        private const string ElementSizeParameter = "mh_ElementSize";
    }
}
