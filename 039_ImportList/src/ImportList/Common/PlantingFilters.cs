using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using ImportList.UI.Views.DataBaseView.ViewEntities;

namespace ImportList.Common
{
    /// <summary>
    /// Turns the family types that the import offers into the picker's entries.
    /// </summary>
    internal static class PlantingFilters
    {
        /// <summary>
        /// One entry per type, holding what a column can be mapped to: the type's own parameters,
        /// then those of an instance of it and the placement coordinates.
        /// </summary>
        public static List<EnvPlantingFamilySymbol> ToPlantingFamilySymbols(List<FamilySymbol> familySymbols)
        {
            return familySymbols.Select(symbol => new EnvPlantingFamilySymbol(symbol)
            {
                Parameters = new ListCollectionView(PlantingParameterHelper.ReadFamilyParameters(symbol)
                    .Concat(PlantingParameterHelper.BuildFamilyParameters(symbol)).ToList())
            }).ToList();
        }
    }
}
