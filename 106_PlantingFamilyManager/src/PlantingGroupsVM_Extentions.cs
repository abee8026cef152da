namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;

/// <summary>
/// The exported form of a group's rows: as the saved form (JsonType), with the names of the type
/// and its family, by which an import finds the type again in another project.
/// </summary>
internal static class PlantingGroupsVM_Extentions
{
    internal static JsonTypeWithName ToJsonType(EnvTypeRatio typeRatio)
    {
        var symbol = typeRatio.Doc?.GetElement(typeRatio.Type.Id) as FamilySymbol;
        return new JsonTypeWithName
        {
            TypeId = symbol?.UniqueId,
            RatioAmount = typeRatio.RatioAmount,
            RatioPercent = typeRatio.RatioPercent / 100.0,
            NoOverlap = typeRatio.Spacing,
            Density = typeRatio.Density,
            TypeName = symbol?.Name ?? typeRatio.Type.Name,
            FamilyName = symbol?.Family?.Name
        };
    }
}
