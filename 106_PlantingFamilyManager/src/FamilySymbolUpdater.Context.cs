namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;

/// <summary>
/// The other half of the updater's context and selector: stored groups name their types by unique
/// id, so the modified ids are turned into unique ids, a group is affected when one of its types is
/// among them, and each affected group is handed on by its mix guid (what
/// ParameterUtils.SetParameterValue looks the mix up by).
/// </summary>
internal sealed partial class FamilySymbolUpdater
{
    private sealed partial class SelectorCache
    {
        public string SelectGroupName(JsonGroup group) => group.GuidValue;
    }

    private sealed partial class UpdateContext
    {
        public string GetName(Autodesk.Revit.DB.ElementId id) => Document.GetElement(id)?.UniqueId;

        public bool IsAffected(JsonGroup group) =>
            group.Types != null && group.Types.Any(TypeFilter ?? (TypeFilter = type => type.TypeId != null && ChangedNames.Contains(type.TypeId)));
    }
}
