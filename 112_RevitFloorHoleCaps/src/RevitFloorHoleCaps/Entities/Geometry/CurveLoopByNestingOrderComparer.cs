 /*
  * Orders curve loops so that a loop lying inside another sorts after it. x goes after y when x's
  * first start point lies inside y, as judged by the injected IPointInPolygon; otherwise longer
  * loops come first.
  */
 using System.Collections.Generic;
 using System.Linq;
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.Geometry
 {
     public class CurveLoopByNestingOrderComparer : IComparer<CurveLoop>
     {
         private readonly IPointInPolygon _pointInPolygon;

         public CurveLoopByNestingOrderComparer(IPointInPolygon pointInPolygon)
         {
             _pointInPolygon = pointInPolygon;
         }

         public int Compare(CurveLoop x, CurveLoop y)
         {
             if (ReferenceEquals(x, y))
             {
                 return 0;
             }

             // Null loops sort before any non-null loop.
             if (x == null)
             {
                 return -1;
             }

             if (y == null)
             {
                 return 1;
             }

             // Only one point of x is tested, so a loop that crosses y is placed by whichever side
             // of y its first point falls on.
             var xStartPoint = x.First().GetEndPoint(0);

             if (_pointInPolygon.IsInside(xStartPoint, y))
             {
                 return 1;
             }

             // Shorter loops sort after longer ones; equal lengths compare as equal.
             return y.GetExactLength().CompareTo(x.GetExactLength());
         }
     }
 }
