/*
 * Groups a floor's edge curves into chained paths and turns each path into a curve loop built from
 * tessellated curves.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CreateFilledRegionFromSurface_2018.Entities.Geometry;

namespace CreateFilledRegionFromSurface_2018.Entities
{
   public partial class RevitFloor : IFloor
   {
      private IEnumerable<CurveLoop> BuildLoops()
      {
         var curves = GetEdgeCurves().ToList();
         while (curves.Count > 0)
         {
            var path = new List<Curve>() { curves[0] };
            curves.RemoveAt(0);
            // Keeps extending the path until no remaining curve attaches. The RemoveAt above
            // shrinks the list on every pass, so the outer loop always ends.
            while (TryAttachCurve(curves, path)) { }
            yield return CurveLoop.Create(TessellateCurves(path));
         }
      }
   }
}
