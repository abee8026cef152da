 /*
  * Reduces an ordered list of points to a list of lines and arcs. Simplify walks the points:
  * GetStartCurve opens a line at the current point, and SimplifyCurve extends it through the
  * following points for as long as TryExtend can keep it straight or fit it on one circle. The
  * walk then resumes near the last covered point. At the end, ProcessFirstAndLastCurves joins the
  * last curve onto the first when both lie on one line or one circle, so a run split by where the
  * point list starts becomes one curve.
  */
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using Autodesk.Revit.DB;

 namespace RevitFloorHoleCaps.Entities.CurveSimplifierNS
 {
     public class CurveSimplifier : ICurveSimplifier
     {
         /// <summary>
         /// Serves both as the distance at which two points coincide and as the allowed gap between
         /// two normalized direction vectors, so lines count as collinear only when their
         /// directions match almost exactly.
         /// </summary>
         private const double DistanceTolerance = 1e-10;
         /// <summary>
         /// Looser tolerance for arcs: two arcs count as the same circle when both their center
         /// distance and their radius difference are below it.
         /// </summary>
         private const double ApproximateDistanceTolerance = 0.04;

         public CurveSimplifier()
         {
         }

         /// <summary>
         /// With fewer than two points, or when no two points form a valid line, the result is an
         /// empty list: the loop does not run, or GetStartCurve yields null at once.
         /// </summary>
         public IList<Curve> Simplify(Document doc, IList<XYZ> points)
         {
             var result = new List<Curve>();

             for (int i = 0; i < points.Count; i++)
             {
                 var curve = GetStartCurve(points, i, out int nextPointIndex);
                 // No later point forms a line with point i that Line.CreateBound accepts (for
                 // example, all remaining points coincide with it), so no further curve can start.
                 if (curve == null)
                 {
                     break;
                 }

                 var (simplifiedCurve, lastPointIndex) = SimplifyCurve(curve, points, nextPointIndex);

                 result.Add(simplifiedCurve);

                 // lastPointIndex counts the points the curve covers from nextPointIndex on; with
                 // the loop's own increment the next curve starts at this curve's last point, so
                 // curves share end points. Example: i = 0, nextPointIndex 1 and a curve over 5
                 // points gives newIndex 3, then i becomes 4.
                 var newIndex = nextPointIndex + lastPointIndex - 3;
                 // A curve over only two adjacent points gives no jump, and the loop steps to the
                 // next point.
                 if (newIndex > i)
                 {
                     i = newIndex;
                 }
             }

             // Runs once on the finished list, so the merge sees the curves touching the start and
             // the end of the point list.
             result = ProcessFirstAndLastCurves(result);

             return result;
         }

         /// <summary>
         /// With fewer than two curves there is nothing to join, and a mixed pair of line and arc
         /// is left as it is.
         /// </summary>
         private List<Curve> ProcessFirstAndLastCurves(List<Curve> curvesToProcess)
         {
             if (curvesToProcess.Count < 2)
             {
                 return curvesToProcess;
             }

             var firstCurve = curvesToProcess.First();
             var lastCurve = curvesToProcess.Last();

             if (firstCurve is Line line1 && lastCurve is Line line2)
             {
                 return ProcessFirstAndLastLines(curvesToProcess, line1, line2);
             }

             if (firstCurve is Arc arc1 && lastCurve is Arc arc2)
             {
                 return ProcessFirstAndLastArcs(curvesToProcess, arc1, arc2);
             }

             return curvesToProcess;
         }

         private List<Curve> ProcessFirstAndLastArcs(List<Curve> curvesToProcess, Arc firstArc, Arc lastArc)
         {
             // The arcs must share a circle within ApproximateDistanceTolerance for both center
             // and radius; otherwise nothing is merged.
             if (!AreApproximatelySimilar(firstArc, lastArc))
             {
                 return curvesToProcess;
             }

             Arc updatedArc;
             // If the last arc's start and the first arc's end differ, the merged arc runs from
             // the last arc's start to the first arc's end, passing through the last arc's end. If
             // they meet, the two arcs cover the whole circle.
             if (lastArc.GetEndPoint(0).DistanceTo(firstArc.GetEndPoint(1)) > DistanceTolerance)
             {
                 updatedArc = Arc.Create(
                     lastArc.GetEndPoint(0),
                     firstArc.GetEndPoint(1),
                     lastArc.GetEndPoint(1));
             }
             else
             {
                 // Full circle in the XY plane around the first arc's center, spanning the angles
                 // 0 to 2π.
                 updatedArc = Arc.Create(
                     firstArc.Center,
                     firstArc.Radius,
                     0,
                     2 * Math.PI,
                     XYZ.BasisX,
                     XYZ.BasisY);
             }

             // Removes the first curve and then the last; the merged curve is appended at the end,
             // so the list no longer begins with the curve from points[0].
             curvesToProcess.RemoveAt(0);
             curvesToProcess.RemoveAt(curvesToProcess.Count - 1);

             curvesToProcess.Add(updatedArc);
             return curvesToProcess;
         }

         private List<Curve> ProcessFirstAndLastLines(List<Curve> curvesToProcess, Line firstLine, Line lastLine)
         {
             // Both lines must point the same way: opposite directions fail the check, because
             // their normalized vectors then differ by 2.
             if (lastLine.Direction.Normalize().DistanceTo(firstLine.Direction.Normalize())
                 >= DistanceTolerance)
             {
                 return curvesToProcess;
             }

             // The merged line keeps the last line's start and the first line's end, dropping the
             // point the two shared.
             var updatedLine = Line.CreateBound(
                 lastLine.GetEndPoint(0),
                 firstLine.GetEndPoint(1));

             curvesToProcess.RemoveAt(0);
             curvesToProcess.RemoveAt(curvesToProcess.Count - 1);

             curvesToProcess.Add(updatedLine);
             return curvesToProcess;
         }

         private (Curve, int) SimplifyCurve(
             Curve startCurve,
             IList<XYZ> points,
             int nextPointIndex)
         {
             // Extensions replace this clone, so the curve passed in is left unchanged.
             var curve = startCurve.Clone();
             // Counts the points on the curve: the start line covers two, and each accepted point
             // adds one.
             var lastPointIndex = 2;
             for (int j = nextPointIndex + 1; j < points.Count; j++)
             {
                 // Only the first extension may bend the two-point line into an arc; once a line
                 // holds three points it stays a line, and an arc ignores the flag.
                 var extendedCurve = TryExtend(curve, points[j], lastPointIndex == 2);
                 if (extendedCurve == null)
                 {
                     // The first point that does not fit ends the curve; later points are not
                     // tried for it.
                     break;
                 }

                 lastPointIndex++;
                 curve = extendedCurve;
             }

             return (curve, lastPointIndex);
         }

         private Curve TryExtend(Curve curve, XYZ newPoint, bool allowArc)
         {
             if (curve is Line lineToExtend)
             {
                 var extendedLine = TryExtendLine(lineToExtend, newPoint);
                 if (extendedLine != null)
                 {
                     return extendedLine;
                 }

                 if (allowArc)
                 {
                     return TryExtendLineWithArc(lineToExtend, newPoint);
                 }

                 return null;
             }

             if (curve is Arc arcToExtend)
             {
                 return TryExtendArc(arcToExtend, newPoint);
             }

             return null;
         }

         private Curve TryExtendLineWithArc(Line line, XYZ newPoint)
         {
             try
             {
                 // Arc from the line's start to the new point, passing through the line's end; any
                 // exception from Arc.Create becomes null, which ends the curve.
                 return Arc.Create(line.GetEndPoint(0), newPoint, line.GetEndPoint(1));
             }
             catch (Exception)
             {
                 return null;
             }
         }

         private Curve TryExtendArc(Arc arc, XYZ newPoint)
         {
             try
             {
                 // Reaching the arc's own start again closes the loop, so it becomes a full
                 // circle.
                 if (arc.GetEndPoint(0).DistanceTo(newPoint) < DistanceTolerance)
                 {
                     return Arc.Create(
                         arc.Center,
                         arc.Radius,
                         0,
                         2 * Math.PI,
                         XYZ.BasisX,
                         XYZ.BasisY);
                 }

                 // Refits through the arc's start, the new point and its current end. The
                 // candidate is kept only if its center and radius stay within 0.04 of the current
                 // arc, not of the first one, so small shifts can add up over many steps.
                 var candidate = Arc.Create(arc.GetEndPoint(0), newPoint, arc.GetEndPoint(1));

                 return AreApproximatelySimilar(candidate, arc) ? candidate : null;
             }
             catch (Exception)
             {
                 return null;
             }
         }

         private bool AreApproximatelySimilar(Arc arc1, Arc arc2)
         {
             var centerDistance = arc1.Center.DistanceTo(arc2.Center);
             var radiusDistance = Math.Abs(arc1.Radius - arc2.Radius);
             return centerDistance < ApproximateDistanceTolerance
                    && radiusDistance < ApproximateDistanceTolerance;
         }

         private Curve TryExtendLine(Line line, XYZ newPoint)
         {
             try
             {
                 // Example: the line (0,0,0)-(1,0,0) with the new point (2,0,0) becomes
                 // (0,0,0)-(2,0,0), since the direction is unchanged, while (2,0.1,0) changes the
                 // direction and gives null. A new point equal to the start makes CreateBound
                 // throw, which also gives null.
                 var extended = Line.CreateBound(line.GetEndPoint(0), newPoint);
                 return line.Direction.Normalize().DistanceTo(extended.Direction.Normalize())
                        < DistanceTolerance
                     ? extended
                     : null;
             }
             catch (Exception)
             {
                 return null;
             }
         }

         private Curve GetStartCurve(
             IList<XYZ> points, int index, out int nextPointIndex)
         {
             // Tries each later point as the end until Line.CreateBound accepts one, so points
             // coinciding with points[index] are skipped; nextPointIndex reports the end point
             // used.
             nextPointIndex = 0;
             int j;
             for (j = index + 1; j < points.Count; j++)
             {
                 try
                 {
                     nextPointIndex = j;
                     return Line.CreateBound(points[index], points[j]);
                 }
                 catch (Exception)
                 {
                 }
             }

             return null;
         }
     }
 }
