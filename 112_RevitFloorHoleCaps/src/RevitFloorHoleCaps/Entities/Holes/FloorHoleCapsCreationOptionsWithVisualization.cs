 /*
  * Extends the creation options with a visualization material id. They are built either from
  * explicit values or from saved FloorHoleCapsSettings; the settings path always sets the material
  * to InvalidElementId.
  */
 using Autodesk.Revit.DB;
 using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;

 namespace RevitFloorHoleCaps.Entities.Holes
 {
     public class FloorHoleCapsCreationOptionsWithVisualization : FloorHoleCapsCreationOptions
     {
         private readonly ElementId _visualizationMaterialId;

         public FloorHoleCapsCreationOptionsWithVisualization(
             ElementId typeId,
             double offset,
             ElementId levelId,
             ElementId visualizationMaterialId,
             double offsetFromLevel,
             bool includeInteriotPoints,
             double sideOffset)
             : base(typeId, levelId, offset, offsetFromLevel, includeInteriotPoints, sideOffset)
         {
             _visualizationMaterialId = visualizationMaterialId;
         }

         /// <summary>
         /// Chains to the parameterless base constructor, then fills each value through the
         /// protected setters; RelatedElevation becomes Offset.
         /// </summary>
         public FloorHoleCapsCreationOptionsWithVisualization(
             FloorHoleCapsSettings settings)
         {
             TypeId = settings.FloorTypeId;
             Offset = settings.RelatedElevation;
             LevelId = settings.SelectedLevelId;
             _visualizationMaterialId = ElementId.InvalidElementId;
             OffsetFromLevel = settings.OffsetFromLevel;
             IncludeInteriotPoints = settings.IncludeInteriorPoints;
             SideOffset = settings.SideOffset;
         }

         public ElementId VisualizationMaterialId => _visualizationMaterialId;
     }
 }
