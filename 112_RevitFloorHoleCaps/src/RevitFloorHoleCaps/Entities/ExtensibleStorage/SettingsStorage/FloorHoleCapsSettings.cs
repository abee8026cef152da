 /*
  * Mutable holder of the six values the floor hole cap settings carry: floor type, level, offset
  * from level, related elevation, the interior-points flag and side offset.
  * FloorHoleCapsCreationOptionsWithVisualization copies each of them into its own properties, with
  * RelatedElevation going to Offset.
  */
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage
 {
     public class FloorHoleCapsSettings
     {
         private ElementId _floorTypeId;
         private ElementId _selectedLevelId;
         private double _offsetFromLevel;
         private double _relatedElevation;
         private bool _includeInteriorPoints;
         private double _sideOffset;

         /// <summary>
         /// Parameters come in a different order from FloorHoleCapsCreationOptions, where the level
         /// comes second; callers must match this order. Each value is assigned through its
         /// property, so the object is fully set once the constructor returns.
         /// </summary>
         public FloorHoleCapsSettings(
             ElementId floorTypeId,
             double relatedElevation,
             bool includeInteriorPoints,
             ElementId selectedLevelId,
             double offsetFromLevel,
             double sideOffset)
         {
             FloorTypeId = floorTypeId;
             RelatedElevation = relatedElevation;
             IncludeInteriorPoints = includeInteriorPoints;
             SelectedLevelId = selectedLevelId;
             OffsetFromLevel = offsetFromLevel;
             SideOffset = sideOffset;
         }

         public ElementId FloorTypeId
         {
             get => _floorTypeId;
             set => _floorTypeId = value;
         }

         public ElementId SelectedLevelId
         {
             get => _selectedLevelId;
             set => _selectedLevelId = value;
         }

         public double OffsetFromLevel
         {
             get => _offsetFromLevel;
             set => _offsetFromLevel = value;
         }

         /// <summary>
         /// Read into the Offset of the creation options, not into a property of the same name.
         /// </summary>
         public double RelatedElevation
         {
             get => _relatedElevation;
             set => _relatedElevation = value;
         }

         /// <summary>
         /// Copied into the option spelled IncludeInteriotPoints.
         /// </summary>
         public bool IncludeInteriorPoints
         {
             get => _includeInteriorPoints;
             set => _includeInteriorPoints = value;
         }

         public double SideOffset
         {
             get => _sideOffset;
             set => _sideOffset = value;
         }
     }
 }
