/*
 * Static geometry helpers for building curb ramps in Revit, with no state shared between calls.
 * They pick the boundary loop that contains a curve, and they merge chains of curves into one
 * Hermite spline, adding extra sample points on straight lines. They measure how far flattened
 * edge curves reach from the line between the two flare points, and split a line, arc or other
 * curve at a point. For other curves the split path is TesselteCurve, then the closest-segment
 * search, then the list cut, then MakeSpline. They also group highlighted curves into runs whose
 * joints match in kind and flat tangent, test whether an edge is straight, trim a boundary between
 * two vertical faces, and test whether two adaptive families' outlines overlap.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Creator.Edge;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.Highlight;
using System;
using System.Collections.Generic;
using System.Linq;
using static CurbRampCreator.Common.Enums;

namespace CurbRampCreator.Main
{
    /// <summary>
    /// The class holds no fields. Each method works only on its arguments and the Revit objects
    /// passed in.
    /// </summary>
    public static class CurvesBL
    {

        /// <summary>
        /// Gets the boundary curve for current point.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="currentCurve">The current curve.</param>
        /// <param name="boundaryLoops">The boundary loops.</param>
        /// <returns></returns>
        public static Curve GetBoundaryForCurrentPoint(Document doc, Curve currentCurve, List<Curve> boundaryLoops)
        {
            // Returns the first loop in list order that passes the inside test for currentCurve.
            // It returns null when the list is empty or no loop passes.
            bool isInside = false;
            Curve res = null;
            foreach (var loop in boundaryLoops)
            {
                // VersionNumber is a string. Convert.ToInt32 throws if it is not numeric, so the
                // whole lookup fails rather than falling back to one of the two tests.
                var revitVersion = Convert.ToInt32(doc.Application.VersionNumber);

                isInside = false;

                // Versions below 2027 use the XY projection test and all later versions use the
                // other GeomUtils test. Both receive the loop as the outline and currentCurve as
                // the curve being tested.
                if(revitVersion < 2027) 
                    isInside = GeomUtils.IsCurveInsideProjectionOutlineXY(loop, currentCurve);
                else
                {
                    isInside = GeomUtils.IsCurveInsideProjectionOutlineNextVersion(loop, currentCurve);
                }

                // Stopping at the first hit means that, when loops overlap, the earlier loop in
                // boundaryLoops wins.
                if (isInside)
                {
                    res = loop;
                    break;
                }
            }

            return res;
        }
        
        /// <summary>
        /// Получает чередующиеся списки Curves из заданного профиля.
        /// </summary>
        /// <param name="profile">Список Curves.</param>
        /// <returns>Список кривых из профиля</returns>
        public static List<Curve> GetAllBoundaryCurvesFromProfile(List<CurveLoop> profile)
        {
            // Builds one open Hermite spline per CurveLoop, so the result has as many entries as
            // the profile has loops, in the same order.
            var allCurvesSplines = new List<Curve>();

            foreach (var loop in profile)
            {
                var edgePoints = new List<XYZ>();

                // Points from each curve of the loop are appended in loop order, so the spline
                // follows the loop's direction.
                for (int i = 0; i < loop.Count(); i++)
                {
                    var points = loop.ElementAt(i).Tessellate().ToList();

                    // Если линия
                    if (loop.ElementAt(i) is Line line)
                    {
                        // A line's tessellated first and last points are kept. Evaluated points
                        // are added at normalized parameters 0.001–0.006, 0.051–0.056,
                        // 0.501–0.503, 0.951–0.956 and 0.994–0.999, giving 29 points in all.
                        // Because they lie on the line, the spline passes through many collinear
                        // points there.
                        var newPoints = new List<XYZ>();
                        newPoints.Add(points[0]);
                        for (int j = 1; j <= 6; j++)
                        {
                            var currP = 0.000 + 0.001 * j;
                            var currPoint = line.Evaluate(currP, true);
                            newPoints.Add(currPoint);
                        }
                        for (int j = 1; j <= 6; j++)
                        {
                            var currP = 0.050 + 0.001 * j;
                            var currPoint = line.Evaluate(currP, true);
                            newPoints.Add(currPoint);
                        }
                        for (int j = 1; j <= 3; j++)
                        {
                            var currP = 0.500 + 0.001 * j;
                            var currPoint = line.Evaluate(currP, true);
                            newPoints.Add(currPoint);
                        }
                        for (int j = 1; j <= 6; j++)
                        {
                            var currP = 0.950 + 0.001 * j;
                            var currPoint = line.Evaluate(currP, true);
                            newPoints.Add(currPoint);
                        }
                        for (int j = 6; j >= 1; j--)
                        {
                            var currP = 1.000 - 0.001 * j;
                            var currPoint = line.Evaluate(currP, true);
                            newPoints.Add(currPoint);
                        }
                        newPoints.Add(points[points.Count - 1]);
                        points = newPoints;
                    }
                    // Every curve except the loop's last one loses its final point. The next curve
                    // starts at that same point, so each joint appears once in the list.
                    if (i != loop.Count() - 1)
                        points.RemoveAt(points.Count - 1);
                    edgePoints.AddRange(points);
                }

                // The spline is created non-periodic (false), even though the points come from a
                // closed loop.
                HermiteSpline edge = HermiteSpline.Create(edgePoints, false);
                allCurvesSplines.Add(edge);
            }

            return allCurvesSplines;
        }


        /// <summary>
        /// Метод создаёт кривую, состоящую из всех переданных кривых
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static Curve CombineAllCurvesToSpline(List<Curve> curves)
        {
            // Works like the per-loop step above but joins all given curves into a single spline.
            // The curves must be ordered and each must start where the previous one ends, or the
            // spline will jump between them.
            Curve curve = null;
            var pts = new List<XYZ>();

            for (int i = 0; i < curves.Count; i++)
            {
                var points = curves[i].Tessellate().ToList();
                // Если линия
                if (curves[i] is Line line)
                {
                    // Lines get the same 29-point sampling: both ends, plus points clustered near
                    // 0, 0.05, 0.5, 0.95 and 1 of the normalized parameter.
                    var newPoints = new List<XYZ>();
                    newPoints.Add(points[0]);
                    for (int j = 1; j <= 6; j++)
                    {
                        var currP = 0.000 + 0.001 * j;
                        var currPoint = line.Evaluate(currP, true);
                        newPoints.Add(currPoint);
                    }
                    for (int j = 1; j <= 6; j++)
                    {
                        var currP = 0.050 + 0.001 * j;
                        var currPoint = line.Evaluate(currP, true);
                        newPoints.Add(currPoint);
                    }
                    for (int j = 1; j <= 3; j++)
                    {
                        var currP = 0.500 + 0.001 * j;
                        var currPoint = line.Evaluate(currP, true);
                        newPoints.Add(currPoint);
                    }
                    for (int j = 1; j <= 6; j++)
                    {
                        var currP = 0.950 + 0.001 * j;
                        var currPoint = line.Evaluate(currP, true);
                        newPoints.Add(currPoint);
                    }
                    for (int j = 6; j >= 1; j--)
                    {
                        var currP = 1.000 - 0.001 * j;
                        var currPoint = line.Evaluate(currP, true);
                        newPoints.Add(currPoint);
                    }
                    newPoints.Add(points[points.Count - 1]);
                    points = newPoints;
                }
                // Drops the shared joint point from every curve but the last, so consecutive
                // curves do not put the same point into the list twice.
                if (i != curves.Count - 1)
                    points.RemoveAt(points.Count - 1);
                pts.AddRange(points);
            }

            HermiteSpline edge = HermiteSpline.Create(pts, false);
            curve = edge;
            return curve;
        }

        public static double GetMaxWidthOfCurves(UIApplication uiapp, RampPoints rampPoints, List<Curve> edgeCurves)
        {
            // This fixed width is returned when the two flare points are too close to form a line.
            var extWidth = 15.0;
            // All measuring happens in the horizontal plane at the left flare point's height. The
            // right flare point is moved to that height too.
            var z = rampPoints.LeftSide.SideFlareOnEdge.Z;
            var left = rampPoints.LeftSide.SideFlareOnEdge;
            var right = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, z);

            // Checks the flattened pair against the application's ShortCurveTolerance before
            // Line.CreateBound is called with them below.
            if (EnvRampSolid.CheckIfAnyLineLesserThanShortCurveTolerance(uiapp.Application.ShortCurveTolerance,
                (left, right)))
                return extWidth;

            // conLine is the reference segment between the left and right flare points. The width
            // is measured from it.
            var conLine = Line.CreateBound(left, right);
            List<Curve> flatCurves = new List<Curve>();

            //Комментарий: так как в последующих методах требуется определение расстояния между кривыми, требуется оставлять только ту часть, 
            //которая находится в одной хардкодной плоскости, создаём проекции, а после в этих проекциях можно создать congic boundings

            foreach (var item in edgeCurves)
            {
                Curve itemToAdd = null;

                // A line is flattened by moving both endpoints to height z.
                if (item is Line line)
                {
                    var p0 = line.GetEndPoint(0);
                    var p1 = line.GetEndPoint(1);
                    itemToAdd = Line.CreateBound(new XYZ(p0.X, p0.Y, z), new XYZ(p1.X, p1.Y, z));
                }
                else
                {
                    // Other curves are flattened by moving their tessellated points to height z
                    // and fitting a new open Hermite spline through them.
                    var points = item.Tessellate().ToList();
                    var newPoints = points.Select(x => new XYZ(x.X, x.Y, z)).ToList();
                    itemToAdd = HermiteSpline.Create(newPoints, false);
                }
                flatCurves.Add(itemToAdd);
            }

            // The result is the largest distance from any tessellated point of the flattened
            // curves to conLine. With an empty edgeCurves list, Max throws
            // InvalidOperationException because the sequence is empty.
            var maxCurve = flatCurves.SelectMany(x => x.Tessellate()).Select(y => y.DistanceTo(conLine)).ToList().Max();

            return maxCurve;
        }
        
        public static Curve MakeSplit(Curve curve, XYZ splitPoint, int part)
        {
            // part 0 asks for the piece from the curve's start to splitPoint, and part 1 for the
            // piece from splitPoint to its end. Lines and arcs use their own overloads, and
            // everything else is handled through a point list.
            Curve retCurve;

            if (curve is Line line)
            {
                retCurve = MakeSplit(line, splitPoint, part);
            }
            else    // arc or spline
            {
                if (curve is Arc arc)
                {
                    retCurve = MakeSplit(arc, splitPoint, part);
                }
                else
                {
                    // The curve is turned into a point list. A straight spline becomes evenly
                    // spaced points, and any other curve uses Revit's tessellation.
                    var points = TesselteCurve(curve, 3.2 / 1000);
                    var minIndex = GetMinDistanceFromPointToCurveSegment(points, splitPoint);

                    // int.MinValue means no segment could be built, for example with fewer than
                    // two points. The curve is then returned unsplit instead of null.
                    if (minIndex == int.MinValue)
                        retCurve = curve;
                    else
                    {
                        // The list is cut at the closest segment and the chosen half is refitted
                        // as a spline. part must be 0 or 1 here, because any other value indexes
                        // outside the two-element list. MakeSpline can still return null.
                        var list = CutPointListWithPoint(points, minIndex, splitPoint);
                        retCurve = MakeSpline(list[part]);
                    }
                }
            }

            return retCurve;
        }


        #region private fns

        private static Curve MakeSplit(Arc arc, XYZ splitPoint, int part)
        {
            Curve retArc;
            // The split point is first projected onto the arc, so the new arc ends exactly on the
            // original arc even if splitPoint lies slightly off it.
            var newSplitPoint = arc.Project(splitPoint).XYZPoint;
            var param = arc.Project(splitPoint).Parameter;
            var indicator = arc.ComputeNormalizedParameter(param);

            // A third point is taken halfway, in normalized parameter, between the kept end and
            // the split. For example, with a start at 0 and a split at 0.4, the arc is rebuilt
            // through its start, the point at 0.2 and the split point.
            if (part == 0)
            {
                var param0 = arc.GetEndParameter(0);
                var indicator0 = arc.ComputeNormalizedParameter(param0);
                var newIndicator = (indicator0 + indicator) * 0.5;
                var newPointAlongArc = arc.Evaluate(newIndicator, true);
                // Arc.Create throws when the three points cannot define an arc, for example when
                // the split lands on the end itself. That case yields null.
                try
                {
                    retArc = Arc.Create(arc.GetEndPoint(0), newSplitPoint, newPointAlongArc);
                }
                catch
                {
                    retArc = null;
                }
            }
            else
            {
                if (part == 1)
                {
                    var param1 = arc.GetEndParameter(1);
                    var indicator1 = arc.ComputeNormalizedParameter(param1);
                    var newIndicator = (indicator1 + indicator) * 0.5;
                    var newPointAlongArc = arc.Evaluate(newIndicator, true);
                    try
                    {
                        retArc = Arc.Create(newSplitPoint, arc.GetEndPoint(1), newPointAlongArc);
                    }
                    catch
                    {
                        retArc = null;
                    }
                }
                else
                {
                    // Any part other than 0 or 1 returns null for arcs.
                    retArc = null;
                }
            }

            return retArc;
        }

        private static Curve MakeSplit(Line line, XYZ splitPoint, int part)
        {
            Curve retCurve;
            // When the split is within 0.001 of the start, part 0 has no length and is null, while
            // part 1 is the whole line. At the end the roles are swapped.
            if (splitPoint.DistanceTo(line.GetEndPoint(0)) < 0.001)
            {
                if (part == 0)
                {
                    retCurve = null;
                    return retCurve;
                }
                if (part == 1)
                {
                    retCurve = line;
                    return retCurve;
                }
            }
            if (splitPoint.DistanceTo(line.GetEndPoint(1)) < 0.001)
            {
                if (part == 0)
                {
                    retCurve = line;
                    return retCurve;
                }
                if (part == 1)
                {
                    retCurve = null;
                    return retCurve;
                }
            }
            // When the split point is not near an end, it must pass the belongs-to-curve test.
            // Otherwise both parts are null.
            bool isProject = IsSplitPointBelongsToCurve(line, splitPoint);
            if (isProject is false)
                retCurve = null;
            else
            {
                // The new lines use splitPoint itself rather than its projection, so a point up to
                // 0.03 off the line shifts the shared end. Any part other than 0 returns the
                // second half.
                if (part == 0)
                    retCurve = Line.CreateBound(line.GetEndPoint(0), splitPoint);
                else
                    retCurve = Line.CreateBound(splitPoint, line.GetEndPoint(1));
            }

            return retCurve;
        }
        
        /// <summary>
        /// Проверка, принадлежит ли точка (точка раздела) кривой
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="splitPoint"></param>
        /// <returns></returns>
        private static bool IsSplitPointBelongsToCurve(Curve curve, XYZ splitPoint)
        {
            bool isProject;
            var endParam = curve.GetEndParameter(0);
            var endParam1 = curve.GetEndParameter(1);

            // A point more than 0.03 from its projection onto the curve is rejected before any
            // parameter is checked.
            var proj = curve.Project(splitPoint).XYZPoint.DistanceTo(splitPoint);
            if (proj > 0.03)
                return isProject = false;

            var endParam2 = curve.Project(splitPoint).Parameter;
            // Points within 0.00001 of an end are accepted. Any other point must project more than
            // 0.01 inside both end parameters. For example, on a curve with parameters 0 to 10, a
            // projection at 0.005 or 9.995 is rejected.
            if (splitPoint.DistanceTo(curve.GetEndPoint(0)) < 0.00001 || splitPoint.DistanceTo(curve.GetEndPoint(1)) < 0.00001)
                isProject = true;
            else
                isProject = endParam2 - endParam > 0.01 && endParam1 - endParam2 > 0.01;

            return isProject;
        }

        /// <summary>
        /// Метод разрезает список точек в заданной точке на две части
        /// </summary>
        /// <param name="points"></param>
        /// <param name="indexOfSegment"></param>
        /// <param name="splitPoint"></param>
        /// <returns></returns>
        private static List<List<XYZ>> CutPointListWithPoint(List<XYZ> points, int indexOfSegment, XYZ splitPoint)
        {
            var parts = new List<List<XYZ>>();
            // With points p0..p4 and segment index 1, the first part is p0, p1 and the split
            // point, and the second part is the split point followed by p2, p3 and p4.
            var newList = points.GetRange(0, indexOfSegment + 1);
            newList.Add(splitPoint);
            // RTreeXYZComparer.Distinct drops repeated points, such as a split point that
            // coincides with a segment end, before the list is fitted as a spline.
            newList = RTreeXYZComparer.Distinct(newList).ToList();
            parts.Add(newList);
            var newList2 = new List<XYZ>() { splitPoint };
            // The count expression reduces to points.Count − indexOfSegment − 1, so it takes every
            // point after the segment's start.
            newList2.AddRange(points.GetRange(indexOfSegment + 1, points.Count - 1 - (indexOfSegment + 1) + 1));
            newList2 = RTreeXYZComparer.Distinct(newList2).ToList();
            parts.Add(newList2);
            return parts;
        }

        private static int GetMinDistanceFromPointToCurveSegment(List<XYZ> points, XYZ point)
        {
            // int.MinValue stays as the result when the list has fewer than two points or no
            // segment could be created.
            var indexOfClosestseg = int.MinValue;
            double minDistance = double.MaxValue;
            for (int i = 0; i < points.Count - 1; i++)
            {
                try
                {
                    // Line.CreateBound throws for segments that are too short. Those segments are
                    // skipped by the empty catch, so they never win.
                    var line = Line.CreateBound(points[i], points[i + 1]);
                    var pr = line.Project(point);
                    var distance = pr.Distance;
                    // Because only a strictly larger distance is skipped, a tie goes to the later
                    // segment.
                    if (distance > minDistance)
                        continue;
                    minDistance = distance;
                    indexOfClosestseg = i;
                }
                catch { }
            }

            return indexOfClosestseg;
        }

        private static Curve MakeSpline(List<XYZ> points)
        {
            // в соединении иногда бывает баг, spline ловит в расчётах коллизию при формировании. Пробелма с 
            // совмещением точек. Предотвращаем падение плагина.
            try
            {
                // Returns null instead of throwing when Hermite spline creation fails. Callers of
                // MakeSplit can therefore get a null curve.
                return HermiteSpline.Create(points, false);
            }
            catch
            {
                return null;
            }
        }

        public static List<XYZ> TesselteCurve(Curve curve, double minLength = 3.2 / 1000)
        {
            Curve lineCurve;
            List<XYZ> pts;
            int amnt;
            List<XYZ> points;

            // Curves that are not straight, including arcs and closed curves, keep Revit's own
            // tessellation.
            if (IsCurveLine(curve) is false)
            {
                points = curve.Tessellate().ToList();
                return points;
            }
            lineCurve = curve as Curve;
            // A straight curve shorter than minLength is also left to Revit's tessellation, since
            // it cannot hold a second step.
            if (lineCurve.Length < minLength)
            {
                points = curve.Tessellate().ToList();
                return points;
            }

            // With length 0.01 and minLength 0.0032, amnt is 3, giving points at 0, 0.0032 and
            // 0.0064 along the direction, and the true end point is added after them. The last gap
            // is therefore between minLength and twice minLength.
            amnt = (int)(lineCurve.Length / (minLength));
            pts = new List<XYZ>();
            XYZ p0;
            XYZ derivativeOfCurveInEndPoint;
            p0 = lineCurve.GetEndPoint(0);
            derivativeOfCurveInEndPoint = (lineCurve.GetEndPoint(1) - lineCurve.GetEndPoint(0)).Normalize();
            
            for (int i = 0; i < amnt; i++)
            {
                pts.Add(p0 + derivativeOfCurveInEndPoint * i * (minLength));
            }

            // The end point is added from the curve itself, so the list always ends exactly on the
            // curve's end.
            pts.Add(curve.GetEndPoint(1));
            points = pts;
            

            return points;
        }

        /// <summary>
        /// Метод проверяет, является ли кривая линией (как Line, так и сплайном, нарисованным по прямой)
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        private static bool IsCurveLine(Curve curve)
        {
            bool isLine;

            // A Line is straight by type, and an Arc is never treated as straight.
            if (curve is Line)
                return isLine = true;

            if (curve is Arc)
                return isLine = false;

            // A curve whose ends coincide within 0.00001 has no direction for the test line, so it
            // is reported as not straight.
            if (curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.00001)
                return isLine = false;

            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);
            Line testLine = Line.CreateUnbound(start, end - start);
            List<XYZ> list = curve.Tessellate().ToList();
            // Any other curve counts as straight only when every tessellated point lies within
            // 0.00001 of the unbounded line through its two ends.
            isLine = list.Count((XYZ p) => testLine.Distance(p) < 1E-05) == list.Count();

            return isLine;
        }

        #endregion

        public static IList<HighlightedLoopPart> SimplifyCurveList2(IList<HighlightedCurve> iniList)
        {
            // The input is treated as a closed loop and cut into runs. Within a run, each curve
            // joins the next with the same kind, line or non-line, and a matching flat tangent.
            // Each run becomes one HighlightedLoopPart, and an empty input gives an empty result.
            var tmpList = new List<List<HighlightedCurve>>();

            // The copy keeps the input list unchanged while runs are built.
            var newList = new List<HighlightedCurve>(iniList);
            var tmpList1 = new List<HighlightedCurve>();


            for (int i = 0; i < newList.Count; i++)
            {
                // The last curve is compared with the first, which is what makes the grouping wrap
                // around the loop.
                var ind = i == newList.Count - 1 ? 0 : i + 1;

                var myCurve = newList[i];
                var nextCurve = newList[ind];

                var areSharpEndsTheSame = AreEndsTangentAndTypeSame(myCurve.Curve, nextCurve.Curve);

                tmpList1.Add(myCurve);

                // A break after the current curve closes the open run. A break between the last
                // and first curves closes the final run normally.
                if (areSharpEndsTheSame is false)
                {
                    tmpList.Add(new List<HighlightedCurve>(tmpList1));
                    tmpList1.Clear();
                    continue;
                }

                // The last curve still continues into the first, so the open run belongs in front
                // of the first group. For example, with curves A–D and only B–C broken, the groups
                // become [A,B] and then [C,D,A,B] as the single result.
                if (i == newList.Count - 1)
                {
                    if (tmpList.Any())
                    {
                        // The trailing run is joined with the first group's curves, and the first
                        // group's contents are replaced with the combined list. The order stays
                        // loop order, with the trailing curves first.
                        tmpList1.AddRange(tmpList.First());
                        tmpList.First().Clear();
                        tmpList.First().AddRange(new List<HighlightedCurve>(tmpList1));
                        continue;
                    }
                    // With no break anywhere, the whole list becomes a single group.
                    tmpList.Add(new List<HighlightedCurve>(tmpList1));
                    continue;
                }
            }

            var res = tmpList.Select(x => new HighlightedLoopPart(x)).ToList();

            return res;
        }

        public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
        {
            bool areEls;

            // A line next to a non-line is always a break, whatever the tangents are.
            if (currentCurve is Line && nextCurve is Line is false)
                areEls = false;

            else if (currentCurve is Line is false && nextCurve is Line)
                areEls = false;

            else
            {
                var currDerivativeInEnd = GetFlatTangentAtEnd(currentCurve, 1);
                var nextDerivativeInEnd = GetFlatTangentAtEnd(nextCurve, 0);

                // Otherwise the horizontal unit tangents at the joint are compared with a
                // tolerance of 0.2. Two arcs or splines, or two lines, pass when their plan
                // directions nearly match.
                areEls = currDerivativeInEnd.IsAlmostEqualTo(nextDerivativeInEnd, 0.2);
            }
            return areEls;
        }

        public static XYZ GetFlatTangentAtEnd(Curve curve, int end)
        {
            // ComputeDerivatives at the raw end parameter, with normalized set to false, returns a
            // Transform whose BasisX is the first derivative, that is the tangent.
            var t = curve.ComputeDerivatives(curve.GetEndParameter(end), false);
            XYZ normal = t.BasisX;
            // Dropping Z and normalizing gives the plan-view direction, so slope differences
            // between curves do not affect the comparison.
            XYZ flatNormalCorrespondingToCurrentPlane = new XYZ(normal.X, normal.Y, 0).Normalize();
            return flatNormalCorrespondingToCurrentPlane;
        }

        public static bool IsSequential(List<int> numbers)
        {
            // er1 stays true only if no value is smaller than its predecessor, and er2 only if no
            // value is larger. For example, [1,2,2,5] passes as non-decreasing and [3,1,2] fails.
            // Empty and one-element lists pass.
            bool er1 = true;
            bool er2 = true;
            for (int i = 1; i < numbers.Count; i++)
            {
                if (numbers[i] > numbers[i - 1])
                    er2 = false;
                else if (numbers[i] < numbers[i - 1])
                    er1 = false;
            }
            return er1 || er2;
        }

        public static bool IsIndexesAreNeighbours(List<int> list)
        {
            // Needs at least two entries and reads only the first two. Indices that differ by one
            // return true at once.
            bool areNeighbours = true;
            var firstInd = list[0];
            var secInd = list[1];
            if (firstInd - 1 == secInd || firstInd + 1 == secInd)
                return areNeighbours;
            // If the two indices are not adjacent, false is returned only when the second index is
            // 0. Every other pair returns true.
            if (secInd == 0)
                areNeighbours = false;
            return areNeighbours;
        }
        
        public static bool IsItStraightEdge(Application app, List<Curve> edgeCurves)
        {
            // The first curve sets a reference direction, and every later curve must match it. An
            // empty list, or a first curve that is not straight, gives false.
            bool res = true;
            var firstCurve = edgeCurves.FirstOrDefault();
            if (firstCurve != null)
            {
                var isFlat = false;
                var normal = XYZ.BasisX;

                // For a Line, the reference is its direction with Z dropped. The vector is not
                // re-normalized.
                if (firstCurve is Line firstL)
                {
                    isFlat = true;
                    normal = new XYZ(firstL.Direction.X, firstL.Direction.Y, 0);
                }
                else if (firstCurve is HermiteSpline spline)
                {
                    // A spline counts as straight only with two control points at least
                    // ShortCurveTolerance apart, or three such points whose two legs share a
                    // direction. Any other first spline leaves isFlat false.
                    if (spline.ControlPoints.Count == 2 || spline.ControlPoints.Count == 3)
                    {
                        if (spline.ControlPoints.Count == 2)
                        {
                            if (spline.ControlPoints[0].DistanceTo(spline.ControlPoints[1]) >= app.ShortCurveTolerance)
                            {
                                var lineInSpline = Line.CreateBound(spline.ControlPoints[0], spline.ControlPoints[1]);
                                isFlat = true;
                                normal = new XYZ(lineInSpline.Direction.X, lineInSpline.Direction.Y, 0);
                            }
                        }

                        // Надо перепроверять ситуацию. Может быть слишком свучная кривая, если линия (сплай один и линии вместе), 
                        // то вылезет ошибка при создании линии.
                        if (spline.ControlPoints.Count == 3)
                        {
                            // Each leg is checked against ShortCurveTolerance before
                            // Line.CreateBound is called, since that call rejects legs shorter
                            // than the tolerance.
                            if (spline.ControlPoints[0].DistanceTo(spline.ControlPoints[1]) >= app.ShortCurveTolerance)
                            {
                                var line = Line.CreateBound(spline.ControlPoints[0], spline.ControlPoints[1]);
                                var firstDir = line.Direction;
                                if (spline.ControlPoints[1].DistanceTo(spline.ControlPoints[2]) >= app.ShortCurveTolerance)
                                {
                                    var line1 = Line.CreateBound(spline.ControlPoints[1], spline.ControlPoints[2]);
                                    var sndDir = line1.Direction;

                                    if (sndDir.IsAlmostEqualTo(firstDir))
                                    {
                                        isFlat = true;
                                        normal = firstDir;
                                    }
                                }
                            }
                        }
                    }
                }

                // Если кривые не являются линией, нет смысла проверять их остальные кривые, 
                // так как работаем только с прямолинейными
                // (на перспективу при разработке)
                if (isFlat)
                {
                    // A single straight curve is enough for true. Otherwise each later curve is
                    // checked, and the first mismatch stops the loop.
                    if (edgeCurves.Count > 1)
                    {
                        foreach (var curve in edgeCurves.Skip(1))
                        {
                            if (curve is Line line)
                            {
                                // Later lines are compared in plan, with Z dropped, against the
                                // reference at a tolerance of 0.005.
                                if (new XYZ(line.Direction.X, line.Direction.Y, 0).IsAlmostEqualTo(normal, 0.005) is false)
                                {
                                    res = false;
                                    break;
                                }
                            }
                            else if (curve is HermiteSpline spl)
                            {
                                // Later splines follow the same two- or three-control-point rules
                                // as the first curve and are compared with the default tolerance.
                                // A leg shorter than ShortCurveTolerance, or any other
                                // control-point count, makes the edge not straight.
                                if (spl.ControlPoints.Count == 2 || spl.ControlPoints.Count == 3)
                                {
                                    // Если одна линия , вторая линия с неравными контрол пойнтами
                                    if (spl.ControlPoints.Count == 2)
                                    {
                                        if (spl.ControlPoints[0].DistanceTo(spl.ControlPoints[1]) >= app.ShortCurveTolerance)
                                        {
                                            var lineInSpline = Line.CreateBound(spl.ControlPoints[0], spl.ControlPoints[1]);
                                            if (lineInSpline.Direction.IsAlmostEqualTo(normal) is false)
                                            {
                                                res = false;
                                                break;
                                            }
                                        }
                                        // Сюда проходят случаи с тем, где одна или разные линии имеют Spline с 2мя одинаковыми контрол пойнтами
                                        else
                                        {
                                            res = false;
                                            break;
                                        }
                                    }

                                    // Надо перепроверять ситуацию. Может быть слишком свучная кривая, если линия (сплай один и линии вместе), 
                                    // то вылезет ошибка при создании линии.
                                    if (spl.ControlPoints.Count == 3)
                                    {
                                        if (spl.ControlPoints[0].DistanceTo(spl.ControlPoints[1]) >= app.ShortCurveTolerance)
                                        {
                                            var firstLine = Line.CreateBound(spl.ControlPoints[0], spl.ControlPoints[1]);
                                            var firstDir = firstLine.Direction;

                                            if (firstDir.IsAlmostEqualTo(normal) is false)
                                            {
                                                res = false;
                                                break;
                                            }

                                            if (spl.ControlPoints[1].DistanceTo(spl.ControlPoints[2]) >= app.ShortCurveTolerance)
                                            {
                                                var line1 = Line.CreateBound(spl.ControlPoints[1], spl.ControlPoints[2]);
                                                var sndDir = line1.Direction;

                                                if (sndDir.IsAlmostEqualTo(normal) is false)
                                                {
                                                    res = false;
                                                    break;
                                                }
                                            }
                                            // Сюда проходят случаи с тем, где одна или разные линии имеют Spline с 2мя одинаковыми контрол пойнтами
                                            else
                                            {
                                                res = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            res = false;
                                            break;
                                        }
                                    }
                                }
                                // Сюда проходят сплайны, у которых число контрол пойнтов не равно 2 или 3
                                else
                                {
                                    res = false;
                                    break;
                                }
                            }
                            else
                            {
                                // Any later curve that is neither a Line nor a HermiteSpline, such
                                // as an arc, makes the edge not straight.
                                res = false;
                                break;
                            }
                        }
                    }
                }
                else
                    res = false;
            }
            else
                res = false;

            return res;
        }

        public static Curve TempTrimBoundaryForTheSketchBoundary(Document doc, Element el,
            RampPoints rampPoints, Curve boundaryOfRamp)
        {
            // The element's bounding box sets the height of the two cutting faces. Each face
            // reaches 10 units above and below the box, so it crosses the boundary curve at any
            // height inside it.
            var bbox = el.get_BoundingBox(null);

            var minZ = bbox.Min.Z - 10;
            var maxZ = bbox.Max.Z + 10;

            // The left face is a vertical quad through the left RampRunning and SideFlareOnEdge
            // points. The corners are listed as top, top, bottom, bottom, so they go round the
            // quad.
            XYZ a11 = new XYZ(rampPoints.LeftSide.RampRunning.X, rampPoints.LeftSide.RampRunning.Y, maxZ);
            XYZ a21 = new XYZ(rampPoints.LeftSide.SideFlareOnEdge.X, rampPoints.LeftSide.SideFlareOnEdge.Y, maxZ);
            XYZ a32 = new XYZ(rampPoints.LeftSide.RampRunning.X, rampPoints.LeftSide.RampRunning.Y, minZ);
            XYZ a31 = new XYZ(rampPoints.LeftSide.SideFlareOnEdge.X, rampPoints.LeftSide.SideFlareOnEdge.Y, minZ);

            Face face1 = null;
            TessellatedShapeBuilder builder1 = new TessellatedShapeBuilder();
            TessellatedFace tesFace1 = new TessellatedFace(new List<XYZ> { a11, a21, a31, a32 }, ElementId.InvalidElementId);
            builder1.OpenConnectedFaceSet(true);
            builder1.AddFace(tesFace1);
            builder1.CloseConnectedFaceSet();
            // With AnyGeometry and a Mesh fallback, the result may be a mesh. The as-Solid cast
            // then gives null and the face stays null.
            builder1.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder1.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder1.Build();
            TessellatedShapeBuilderResult tessRes1 = builder1.GetBuildResult();
            if (tessRes1.GetNumberOfFaceSets() > 0)
            {
                var outcome = tessRes1.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                    face1 = (tessRes1.GetGeometricalObjects().First() as Solid)?.Faces[0];
            }


            // The right face is built the same way from the right-side points.
            XYZ a41 = new XYZ(rampPoints.RightSide.RampRunning.X, rampPoints.RightSide.RampRunning.Y, maxZ);
            XYZ a42 = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, maxZ);
            XYZ a43 = new XYZ(rampPoints.RightSide.RampRunning.X, rampPoints.RightSide.RampRunning.Y, minZ);
            XYZ a44 = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, minZ);

            Face face2 = null;
            TessellatedShapeBuilder builder2 = new TessellatedShapeBuilder();
            TessellatedFace tesFace2 = new TessellatedFace(new List<XYZ> { a41, a42, a44, a43 }, ElementId.InvalidElementId);
            builder2.OpenConnectedFaceSet(true);
            builder2.AddFace(tesFace2);
            builder2.CloseConnectedFaceSet();
            builder2.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder2.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder2.Build();
            TessellatedShapeBuilderResult tessRes2 = builder2.GetBuildResult();
            if (tessRes2.GetNumberOfFaceSets() > 0)
            {
                var outcome = tessRes2.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                    face2 = (tessRes2.GetGeometricalObjects().First() as Solid)?.Faces[0];
            }

            // The trim starts from the full parameter range of the boundary. Each end is replaced
            // only by a face that exists and reports a hit.
            var st = boundaryOfRamp.GetEndParameter(0);
            var end = boundaryOfRamp.GetEndParameter(1);

            // Trimming happens only when both faces were built. If either is null, the clone below
            // keeps the boundary's full range.
            if (face1 != null && face2 != null)
            {
                IntersectionResultArray results1 = null;
                var res1 = face1.Intersect(boundaryOfRamp, out results1);
                // Only the first intersection of each face is used. The left face sets the start
                // parameter and the right face sets the end.
                if (res1 != SetComparisonResult.Disjoint && results1.Size > 0)
                    st = results1[0].Parameter;

                IntersectionResultArray results2 = null;
                var res2 = face2.Intersect(boundaryOfRamp, out results2);
                if (res2 != SetComparisonResult.Disjoint && results2.Size > 0)
                    end = results2[0].Parameter;
            }

            // The boundary is cloned so that trimming with MakeBound does not change the curve the
            // caller passed in.
            var bl = boundaryOfRamp.Clone();
            // The clone is trimmed to the two hits; when the two faces hit in reverse order, the
            // parameters are swapped, since MakeBound needs the start before the end.
            if (st > end) (st, end) = (end, st);
            bl.MakeBound(st, end);

            return bl;
        }
        
        /// <summary>
        /// Метод определяет, входит ли кривая одного fam инстанса в кривую другого 
        /// (атрибутом инстанса является адаптивный компонент)
        /// </summary>
        /// <param name="itemToCheck"></param>
        /// <param name="adaptiveInstance"></param>
        /// <returns></returns>
        public static bool CheckIfAdaptiveFamiliesOverlap(FamilyInstance itemToCheck, FamilyInstance adaptiveInstance)
        {
            var lines1 = new List<Curve>();

            // Each instance's placement points are looked up by the names BL1, BL2, TL1, TL2, BR1
            // and BR2. FirstOrDefault gives null for a missing name.
            List<FamilyPointPlacementReference> lst = adaptiveInstance.GetFamilyPointPlacementReferences().ToList();

            var bl1Point1 = lst.Where(p => p.Name == "BL1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var bl2Point1 = lst.Where(p => p.Name == "BL2").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var tl1Point1 = lst.Where(p => p.Name == "TL1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var tl2Point1 = lst.Where(p => p.Name == "TL2").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var br1Point1 = lst.Where(p => p.Name == "BR1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var br2Point1 = lst.Where(p => p.Name == "BR2").Select(p => p.GetReferencePoint()).FirstOrDefault();


            // Five plan lines are built at Z = 0: BL1–TL1, BL2–TL2, TL1–BR1, TL2–BR2 and the cross
            // line TL1–TL2. If any of the six points is missing, this instance adds no lines and
            // the method returns false.
            if (bl1Point1 != null && bl2Point1 != null && tl1Point1 != null && tl2Point1 != null && br1Point1 != null && br2Point1 != null)
            {
                Curve bleft = Line.CreateBound(new XYZ(bl1Point1.X, bl1Point1.Y, 0), new XYZ(tl1Point1.X, tl1Point1.Y, 0));
                Curve bright = Line.CreateBound(new XYZ(bl2Point1.X, bl2Point1.Y, 0), new XYZ(tl2Point1.X, tl2Point1.Y, 0));
                Curve bottom = Line.CreateBound(new XYZ(tl1Point1.X, tl1Point1.Y, 0), new XYZ(br1Point1.X, br1Point1.Y, 0));
                Curve upper = Line.CreateBound(new XYZ(tl2Point1.X, tl2Point1.Y, 0), new XYZ(br2Point1.X, br2Point1.Y, 0));
                Curve diag = Line.CreateBound(new XYZ(tl1Point1.X, tl1Point1.Y, 0), new XYZ(tl2Point1.X, tl2Point1.Y, 0));


                lines1.Add(bleft);
                lines1.Add(bright);
                lines1.Add(bottom);
                lines1.Add(upper);
                lines1.Add(diag);
            }

            var lines2 = new List<Curve>();

            // The second instance gets the same five lines from the same six named points.
            List<FamilyPointPlacementReference> lst2 = itemToCheck.GetFamilyPointPlacementReferences().ToList();

            var bl1Point2 = lst2.Where(p => p.Name == "BL1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var bl2Point2 = lst2.Where(p => p.Name == "BL2").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var tl1Point2 = lst2.Where(p => p.Name == "TL1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var tl2Point2 = lst2.Where(p => p.Name == "TL2").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var br1Point2 = lst2.Where(p => p.Name == "BR1").Select(p => p.GetReferencePoint()).FirstOrDefault();
            var br2Point2 = lst2.Where(p => p.Name == "BR2").Select(p => p.GetReferencePoint()).FirstOrDefault();


            if (bl1Point2 != null && bl2Point2 != null && tl1Point2 != null && tl2Point2 != null && br1Point2 != null && br2Point2 != null)
            {
                Curve bleft = Line.CreateBound(new XYZ(bl1Point2.X, bl1Point2.Y, 0), new XYZ(tl1Point2.X, tl1Point2.Y, 0));
                Curve bright = Line.CreateBound(new XYZ(bl2Point2.X, bl2Point2.Y, 0), new XYZ(tl2Point2.X, tl2Point2.Y, 0));
                Curve bottom = Line.CreateBound(new XYZ(tl1Point2.X, tl1Point2.Y, 0), new XYZ(br1Point2.X, br1Point2.Y, 0));
                Curve upper = Line.CreateBound(new XYZ(tl2Point2.X, tl2Point2.Y, 0), new XYZ(br2Point2.X, br2Point2.Y, 0));
                Curve diag = Line.CreateBound(new XYZ(tl1Point2.X, tl1Point2.Y, 0), new XYZ(tl2Point2.X, tl2Point2.Y, 0));

                lines2.Add(bleft);
                lines2.Add(bright);
                lines2.Add(bottom);
                lines2.Add(upper);
                lines2.Add(diag);
            }


            // Every line of adaptiveInstance is tested against every line of itemToCheck, with the
            // first line used as the outline. The first pair that passes ends both loops.
            var flag = false;
            foreach (var item in lines1)
            {
                foreach (var sec in lines2)
                {
                    flag = false;
                    // The version comes from itemToCheck's document. Below 2027 it selects the XY
                    // projection test and otherwise the other GeomUtils test, as in
                    // GetBoundaryForCurrentPoint.
                    var revitVersion = Convert.ToInt32(itemToCheck.Document.Application.VersionNumber);

                    if (revitVersion < 2027)
                    {
                        flag = GeomUtils.IsCurveInsideProjectionOutlineXY(item, sec);
                    }
                    else
                    {
                        flag = GeomUtils.IsCurveInsideProjectionOutlineNextVersion(item, sec);
                    }

                    // flag is reset before each pair, so after the loops it is true only when some
                    // pair passed.
                    if (flag)
                    {
                        break;
                    }
                }
                if (flag)
                    break;
            }

            return flag;
        }
    }
}
