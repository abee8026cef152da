 /*
  * Collects all solids from an element's geometry, walking nested geometry instances and geometry
  * elements recursively. The default overload asks for geometry with references computed. Results
  * are produced lazily through yield, so each enumeration walks the geometry again.
  */
 using System.Collections.Generic;
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.Geometry
 {
     public class RevitElementGeometryFactory : IElementGeometryFactory
     {
         public RevitElementGeometryFactory()
         {
         }

         public IEnumerable<Solid> GetSolidGeometry(Element element)
         {
             return GetSolidGeometry(element, new Options { ComputeReferences = true });
         }

         public IEnumerable<Solid> GetSolidGeometry(Element element, Options options)
         {
             var geometry = element.get_Geometry(options);
             // get_Geometry can return null, for example for elements without geometry; an empty
             // array is returned then.
             return geometry != null ? GetSolidGeometry(geometry) : new Solid[0];
         }

         private static IEnumerable<Solid> GetSolidGeometry(IEnumerable<GeometryObject> geometryElement)
         {
             foreach (var g in geometryElement)
             {
                 // Only solids are returned; other geometry objects such as curves, meshes or
                 // points fall through the switch and are skipped.
                 switch (g)
                 {
                     case Solid solid:
                         yield return solid;
                         break;

                     case GeometryInstance instance:
                         {
                             // GetInstanceGeometry returns the instance's geometry with its
                             // transform applied, so the nested solids come back in the host's
                             // coordinates.
                             foreach (var solid in GetSolidGeometry(instance.GetInstanceGeometry()))
                             {
                                 yield return solid;
                             }

                             break;
                         }

                     case GeometryElement element:

                         foreach (var solid in GetSolidGeometry(element))
                         {
                             yield return solid;
                         }

                         break;
                 }
             }
         }
     }
 }
