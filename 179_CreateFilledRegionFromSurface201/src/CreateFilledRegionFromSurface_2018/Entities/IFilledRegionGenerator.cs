/*
 * Declares the operation that creates a filled region in a UI document from boundary loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CreateFilledRegionFromSurface_2018.Entities
{
   public interface IFilledRegionGenerator
   {
      void CreateFilledRegion(UIDocument uidoc, IList<CurveLoop> boundaries);
   }
}
