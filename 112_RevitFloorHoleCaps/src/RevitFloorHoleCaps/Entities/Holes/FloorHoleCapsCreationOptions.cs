 /*
  * Options for creating floor hole caps: floor type, level, offset, offset from level, the
  * interior-points flag and side offset. Setters are protected, so values come from the
  * constructors or from subclasses. The parameterless constructor leaves the ids null, the numbers
  * zero and the flag false.
  */
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.Holes
 {
     public class FloorHoleCapsCreationOptions
     {
         private ElementId _typeId;
         private double _relatedElevation;
         private ElementId _selectedLevelId;
         private double _offsetFromLevel;
         private bool _includeInteriorPoints;
         private double _sideOffset;

         public FloorHoleCapsCreationOptions()
         {
         }

         /// <summary>
         /// The level id comes second here, before offset, which differs from FloorHoleCapsSettings
         /// and from the subclass constructor; arguments must follow this order.
         /// </summary>
         public FloorHoleCapsCreationOptions(
             ElementId typeId,
             ElementId levelId,
             double offset,
             double offsetFromLevel,
             bool includeInteriotPoints,
             double sideOffset)
         {
             TypeId = typeId;
             LevelId = levelId;
             Offset = offset;
             OffsetFromLevel = offsetFromLevel;
             IncludeInteriotPoints = includeInteriotPoints;
             SideOffset = sideOffset;
         }

         public ElementId TypeId
         {
             get => _typeId;
             protected set => _typeId = value;
         }

         /// <summary>
         /// Offset is stored in the field named _relatedElevation.
         /// </summary>
         public double Offset
         {
             get => _relatedElevation;
             protected set => _relatedElevation = value;
         }

         public ElementId LevelId
         {
             get => _selectedLevelId;
             protected set => _selectedLevelId = value;
         }

         public double OffsetFromLevel
         {
             get => _offsetFromLevel;
             protected set => _offsetFromLevel = value;
         }

         /// <summary>
         /// Property keeps the spelling IncludeInteriotPoints, while its backing field is
         /// _includeInteriorPoints.
         /// </summary>
         public bool IncludeInteriotPoints
         {
             get => _includeInteriorPoints;
             protected set => _includeInteriorPoints = value;
         }

         public double SideOffset
         {
             get => _sideOffset;
             protected set => _sideOffset = value;
         }
     }
 }
