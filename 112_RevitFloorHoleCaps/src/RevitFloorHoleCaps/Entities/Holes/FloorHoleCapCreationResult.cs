 /*
  * Immutable record of one cap creation attempt: the cap's id, the floor it was made for and a
  * status. Cancel builds a canceled result for a floor when no cap exists.
  */
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.Holes
 {
     public class FloorHoleCapCreationResult
     {
         private readonly ElementId _capId;
         private readonly ElementId _sourceFloorId;
         private readonly FloorHoleCapCreationStatus _status;

         public FloorHoleCapCreationResult(
             ElementId capId,
             ElementId sourceFloorId,
             FloorHoleCapCreationStatus status)
         {
             _capId = capId;
             _sourceFloorId = sourceFloorId;
             _status = status;
         }

         public ElementId CapId => _capId;

         public ElementId SourceFloorId => _sourceFloorId;

         public FloorHoleCapCreationStatus Status => _status;

         /// <summary>
         /// No cap is made, so the cap id is InvalidElementId; callers should check Status before
         /// using CapId.
         /// </summary>
         public static FloorHoleCapCreationResult Cancel(ElementId floorId)
         {
             return new FloorHoleCapCreationResult(
                 ElementId.InvalidElementId,
                 floorId,
                 FloorHoleCapCreationStatus.Canceled);
         }
     }
 }
