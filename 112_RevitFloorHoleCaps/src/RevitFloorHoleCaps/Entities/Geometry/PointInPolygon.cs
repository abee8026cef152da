 using System.Collections.Generic;
 using System.Linq;
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.Geometry
 {
     public class PointInPolygon : IPointInPolygon
     {
         public PointInPolygon()
         {
         }

         /// <summary>
         /// Takes a majority vote over rays cast from the point toward each curve's midpoint. A ray
         /// toward a corner would touch it even where it only grazes the outline, which the vote
         /// counts as a crossing.
         /// </summary>
         public bool IsInside(XYZ point, CurveLoop curveLoop)
         {
             return IsInside(point, curveLoop.ToList());
         }

         public bool IsInside(XYZ point, IReadOnlyCollection<Curve> curveLoop)
         {
             var curveIntersectionPoints = curveLoop
                 .Select(c => c.Evaluate(0.5, true) - point)
                 .Select(c => GetIntersectionResult(point, c, curveLoop))
                 .Where(r => r != Containment.NoIntersections)
                 .ToList();

             // If no ray hits the outline, the point counts as inside.
             if (!CollectionChecks.HasItems(curveIntersectionPoints))
             {
                 return true;
             }

             var oddIntersections = curveIntersectionPoints.Count(r => r == Containment.OddIntersections);
             var evenIntersections = curveIntersectionPoints.Count(r => r == Containment.EvenIntersections);
             return oddIntersections >= evenIntersections;
         }

         enum Containment
         {
             NoIntersections,
             OddIntersections,
             EvenIntersections
         }

         private static Containment GetIntersectionResult(
             XYZ point,
             XYZ direction,
             IEnumerable<Curve> curveLoop)
         {
             var crossings = 0;
             var endPointHits = 0;

             // The ray runs through the curve's midpoint and on far beyond it; it acts as
             // "infinite" only when the outline lies well within this length.
             var ray = Line.CreateBound(point, point + 1_000_000 * direction);

             foreach (var curve in curveLoop)
             {
                 foreach (var intersectedPoint in CurveExtensions.IntersectPoints(curve, ray))
                 {
                     // A vertex hit counts once for each of the two curves sharing it, so halving
                     // restores one crossing per vertex. Example: 1 crossing and 2 end hits give 1
                     // + 1 = 2, which is even.
                     if (new[] { 0, 1 }
                         .Select(curve.GetEndPoint)
                         .Any(p => p.IsAlmostEqualTo(intersectedPoint)))
                     {
                         endPointHits++;
                         continue;
                     }

                     crossings++;
                 }
             }

             var isOdd = ((crossings + endPointHits / 2) & 1) == 1;

             return isOdd
                 ? Containment.OddIntersections
                 : Containment.EvenIntersections;
         }
     }
 }
