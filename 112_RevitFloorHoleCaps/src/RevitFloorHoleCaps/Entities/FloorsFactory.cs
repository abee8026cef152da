 /*
  * Wraps floor host elements as IFloor objects backed by RevitFloor, sharing the injected sketch
  * factory with each one. The three overloads take the element directly, the element plus a
  * transform, or a document and element id.
  */
 using Autodesk.Revit.DB;
 using RevitFloorHoleCaps.Entities.Geometry;
 using RevitFloorHoleCaps.Entities.Sketches;

 namespace RevitFloorHoleCaps.Entities
 {
     public class FloorsFactory : IFloorsFactory
     {
         private readonly IElementGeometryFactory _elementGeometryFactory;
         private readonly IFloorSketchFactory _floorSketchFactory;

         public FloorsFactory(
             IElementGeometryFactory geometryFactory,
             IFloorSketchFactory floorSketchFactory)
         {
             _elementGeometryFactory = geometryFactory;
             _floorSketchFactory = floorSketchFactory;
         }

         public IFloor Create(HostObject floor)
         {
             return new RevitFloor(floor, _floorSketchFactory);
         }

         /// <summary>
         /// Transform is set through an initializer after construction, so RevitFloor's constructor
         /// does not see it.
         /// </summary>
         public IFloor Create(HostObject elem, Transform transform)
         {
             return new RevitFloor(elem, _floorSketchFactory)
             {
                 Transform = transform
             };
         }

         public IFloor Create(Document document, ElementId id)
         {
             // The cast throws InvalidCastException when the id names an element that is not a
             // HostObject.
             return new RevitFloor((HostObject)document.GetElement(id), _floorSketchFactory);
         }
     }
 }
