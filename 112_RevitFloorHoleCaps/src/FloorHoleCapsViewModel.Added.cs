using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Interface.VM;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// The view model's constructor, which 012's rendering of the class (HoleCapsViewModel) holds.
/// </summary>
sealed partial class FloorHoleCapsViewModel
{
    public FloorHoleCapsViewModel(IList<Element> types, ElementId selectedTypeId, IList<Element> levels, Element defaultLevel, double offsetFromLevel, FloorHoleCapsSettings settings, Document document, double sideOffset)
    {
        this.documentField = document;
        var modelType = this.CreateFloorTypesView(types);
        this.FloorTypes = modelType;
        // Falls back to the first type when the stored id is absent.
        this.SelectedType = modelType.Cast<TypeElement>().FirstOrDefault(type => type.Id == selectedTypeId) ?? modelType.Cast<TypeElement>().FirstOrDefault();
        var list = levels.ToList();
        this.LevelList = list;
        this.SelectedLevel = list.FirstOrDefault(item => item.Id == defaultLevel.Id) ?? list.FirstOrDefault();
        // Each value setter recomputes IsOkEnabled from the validity flags; the last flag set
        // leaves it right.
        this.OffsetFromLevel = offsetFromLevel;
        this.IsOffsetFromValid = true;
        this.RelatedElevation = settings.RelatedElevation;
        this.IsRelatedElevationValid = true;
        this.SideOffset = sideOffset;
        this.IsSideOffsetValid = true;
        this.IncludeInteriorPoints = settings.IncludeInteriorPoints;
        // Closing the dialog without confirming reads as cancelled.
        this.Result = false;
    }
}
