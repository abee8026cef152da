/*
 * Holds the choices for one floor-to-toposolid conversion run: the document, a target type and
 * level, how each of them is picked, and whether a new type was requested. The values are fixed at
 * construction. Create supplies defaults, which are invalid ids with the specific-type and
 * specific-level modes. ApplyLevelMode and ApplyTypeMode push the chosen level and type onto a
 * FloorData, either by copying the stored id or by letting the FloorData take it from its own
 * floor.
 */
using System;
using Autodesk.Revit.DB;

internal sealed class ConversionContext {
    private readonly Document document;
    private readonly ElementId typeId;
    private readonly ElementGroupKind typeMode;
    private readonly ElementId levelId;
    private readonly FloorGroupKind levelMode;
    private readonly bool newTypeRequested;

    public ConversionContext(Document document,ElementId typeId,ElementGroupKind typeMode,ElementId levelId,FloorGroupKind levelMode,bool newTypeRequested) {
        this.document=document;
        this.typeId=typeId;
        this.typeMode=typeMode;
        this.levelId=levelId;
        this.levelMode=levelMode;
        this.newTypeRequested=newTypeRequested;
    }


    public Document GetDocument() {
        return document;
    }


    public ElementId GetTypeId() {
        return typeId;
    }


    public ElementGroupKind GetTypeMode() {
        return typeMode;
    }


    public ElementId GetLevelId() {
        return levelId;
    }


    public FloorGroupKind GetLevelMode() {
        return levelMode;
    }


    public bool IsNewTypeRequested() {
        return newTypeRequested;
    }


    /// <summary>
    /// Returns true when the stored type id does not resolve to a ToposolidType, as with the
    /// invalid id from Create. Otherwise it returns whether the type's compound structure has a
    /// variable layer; VariableLayerIndex is -1 when there is none.
    /// </summary>
    public bool IsVariableLayerType() {
        if(!(GetDocument().GetElement(GetTypeId()) is ToposolidType toposolidType)) {
            return true;
        }

        return toposolidType.GetCompoundStructure().VariableLayerIndex>-1;
    }


    /// <summary>
    /// Carries no document, so GetDocument on the result returns null.
    /// </summary>
    public static ConversionContext CreateDefault() {
        return Create(null);
    }


    public static ConversionContext Create(Document document) {
        return new ConversionContext(document,ElementId.InvalidElementId,ElementGroupKind.SpecificType,ElementId.InvalidElementId,FloorGroupKind.SpecificLevel,false);
    }


    public void ApplyLevelMode(FloorData floorData) {
        switch(GetLevelMode()) {
            case FloorGroupKind.SpecificLevel:
                floorData.SetLevelId(GetLevelId());
                return;

            case FloorGroupKind.AsFloor:
                floorData.LoadLevelFromFloor();
                return;

            default:
                // A mode value outside the two named cases throws, rather than leaving the
                // FloorData's level unchanged.
                throw new ArgumentOutOfRangeException();
        }
    }


    public void ApplyTypeMode(FloorData floorData) {
        switch(GetTypeMode()) {
            case ElementGroupKind.SpecificType:
                floorData.SetTypeId(GetTypeId());
                return;

            case ElementGroupKind.AsFloor:
                floorData.LoadTypeId();
                return;

            default:
                // As with levels, an unknown type mode throws instead of leaving the FloorData's
                // type as it was.
                throw new ArgumentOutOfRangeException();
        }
    }
}
