/*
 * Declares how to get the solid bodies of a Revit element, with or without caller-supplied
 * geometry options.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CreateFilledRegionFromSurface_2018.Entities.Geometry
{
   public interface IElementGeometryFactory
   {
      IEnumerable<Solid> GetSolidGeometry(Element element);

      IEnumerable<Solid> GetSolidGeometry(Element element, Options options);
   }
}
