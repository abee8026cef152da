using Autodesk.Revit.DB;
using PlantingFamilyManager.Handlers;

namespace PlantingFamilyManager.Common
{
    /// <summary>Reads the plan size the manager keeps on a planting family's type.</summary>
    public static class FamilySymbolExtensions
    {
        /// <summary>
        /// The type's plan size (internal units): its plan size parameter, else its height
        /// (which the manager links the plan size to); 0 when it has neither.
        /// </summary>
        public static double GetFamilySymbolSize(this FamilySymbol symbol)
        {
            Parameter size = symbol.LookupParameter(ApplicationSettings.FamilyParameters.SizePlanParameterName)
                ?? symbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
            return size != null && size.StorageType == StorageType.Double ? size.AsDouble() : 0;
        }
    }
}
