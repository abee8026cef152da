/*
 * Holds static delegate slots for EnvTypeRatio view entities, a predicate and a selector returning
 * a long key, plus one shared instance of the holder class.
 */
using System;
using System.Windows.Forms;

internal static class EnvTypeRatioFilters
{
    [Serializable]
    private sealed class EnvTypeRatioSelectors
    {
        public static Func<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvTypeRatio, bool> ratioPredicate;
        public static Func<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvTypeRatio, long> ratioKeySelector;
        public static readonly EnvTypeRatioSelectors instance = new EnvTypeRatioSelectors();
    }
}
