/*
 * Flattens Revit geometry into a lazy sequence of solids, descending into nested instances and
 * geometry elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Geometry
{
   public partial class RevitElementGeometryFactory : IElementGeometryFactory
   {
      /// <summary>
      /// Works depth-first, so solids come out in traversal order; objects that are not a solid,
      /// instance or geometry element, such as curves, are skipped.
      /// </summary>
      private static IEnumerable<Solid> ToSolids(IEnumerable<GeometryObject> geometry)
      {
         foreach (var geometryObject in geometry)
         {
            var solid = geometryObject as Solid;
            if (solid != null)
            {
               yield return solid;
            }

            // An instance's geometry is read through GetInstanceGeometry, which gives it in model
            // coordinates, before recursing.
            var instance = geometryObject as GeometryInstance;
            if (instance != null)
            {
               foreach (var instanceSolid in ToSolids(instance.GetInstanceGeometry()))
               {
                  yield return instanceSolid;
               }
            }

            var element = geometryObject as GeometryElement;
            if (element != null)
            {
               foreach (var elementSolid in ToSolids(element))
               {
                  yield return elementSolid;
               }
            }
         }
      }
   }
}
