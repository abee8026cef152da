/*
 * Declares the top-level operations: creating filled regions from floors in a UI document, and
 * reading one floor's boundary loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FilledRegionMy.Services
{
   public interface IApplicationFacade
   {
      void CreateFilledRegionsByFloor(UIDocument uidoc);

      IList<CurveLoop> GetFloorBoundaries(Floor floor);
   }
}
