 /*
  * Downgrades a successful cap creation result when the created cap has no volume. It reads the
  * cap's solids through the injected geometry factory and keeps the result only if any solid has a
  * non-zero volume.
  */
 using System.Linq;
 using Autodesk.Revit.DB;
 using RevitFloorHoleCaps.Utils.Extensions;
 using RevitFloorHoleCaps.Entities.Geometry;

 namespace RevitFloorHoleCaps.Entities.Holes
 {
     public class FloorHoleCapCreationResultStatusCheck : IFloorHoleCapCreationResultStatusCheck
     {
         private readonly IElementGeometryFactory _elementGeometryFactory;

         public FloorHoleCapCreationResultStatusCheck(IElementGeometryFactory elementGeometryFactory)
         {
             _elementGeometryFactory = elementGeometryFactory;
         }

         public FloorHoleCapCreationResult Check(
             Document document,
             FloorHoleCapCreationResult capCreationResult)
         {
             // Only successful results are inspected; every other status is returned unchanged.
             if (capCreationResult.Status != FloorHoleCapCreationStatus.Success)
             {
                 return capCreationResult;
             }

             var element = document.GetElement(capCreationResult.CapId);
             var capGeometry = _elementGeometryFactory.GetSolidGeometry(element);
             // One solid with a volume that is not almost zero is enough to keep Success. A cap
             // with no solids, or with only zero-volume solids, becomes GeometryConsumedByOpening,
             // with the same ids.
             if (capGeometry.Any(s => !s.Volume.IsAlmostEqualTo(0)))
             {
                 return capCreationResult;
             }

             return new FloorHoleCapCreationResult(
                 capCreationResult.CapId,
                 capCreationResult.SourceFloorId,
                 FloorHoleCapCreationStatus.GeometryConsumedByOpening);
         }
     }
 }
