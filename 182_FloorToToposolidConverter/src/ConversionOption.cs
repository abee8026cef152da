/*
 * One entry in a level picker. It is either a concrete element, stored with its name and id as a
 * specific-level choice under the Level category, or a group mode stored with an invalid id, its
 * UI text as the label and the Other category.
 */
using Autodesk.Revit.DB;

internal sealed class ConversionOption {
    private readonly string name;

    private readonly ElementId elementId;

    private readonly FloorGroupKind kind;

    private readonly string category;

    public ConversionOption(Element element) {
        name=element.Name;
        elementId=element.Id;
        kind=FloorGroupKind.SpecificLevel;
        category=LevelGroupExtensions.ToUi(LevelGroupKind.Level);
    }


    public ConversionOption(FloorGroupKind groupKind) {
        kind=groupKind;
        elementId=ElementId.InvalidElementId;
        name=FloorGroupExtensions.ToUi(groupKind);
        category=LevelGroupExtensions.ToUi(LevelGroupKind.Other);
    }


    public string Name => name;

    public ElementId GetElementId() {
        return elementId;
    }


    public FloorGroupKind GetKind() {
        return kind;
    }


    public string GetCategory() {
        return category;
    }
}
