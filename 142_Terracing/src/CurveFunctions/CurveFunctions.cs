/*
 * Gives Revit curve and curve-loop helpers: it projects loops onto a given Z, chains loose curves
 * into closed loops, orders curves end to start, and simplifies loops in several ways. Most loop
 * methods follow one pattern. They collect each curve's start point (or both endpoints), remove
 * repeats with DistinctPoints, and reduce the vertices by collinearity, by
 * SimplificationHelpers.Simplify or by ClipperLib on scaled integer coordinates. They then drop
 * any vertex closer than GlobalVars.ShortCurveTolerance to its successor and rebuild the loop as
 * straight lines, keeping the rebuilt loop only if it closes. SimplificationCurveLoop runs
 * SimplificationStraightLines, then SimplificationPoints, then a Clipper-based simplifier, in that
 * order.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;
using CurveFunctionsNamespace = Terracing.CurveFunctions;

namespace Terracing.CurveFunctions
{
    /// <summary>
    /// Holds no fields, so its methods share no state and can be called in any order; several are
    /// extension methods on CurveLoop or List&lt;XYZ&gt;.
    /// </summary>
    internal static class CurveFunctions
    {
        /// <summary>
        /// A two-point tessellation (a line) gives a horizontal perpendicular: chord (1,0,0) × Z =
        /// (0,-1,0). Longer tessellations cross the chord with the vector to each interior point in
        /// turn, until a non-parallel one gives the normal of the curve's plane. The result stays
        /// null if every interior point lies on the chord, and its sign follows the curve's
        /// direction.
        /// </summary>
        private static XYZ GetCurveNormal(Curve curve)
        {
            var pointsCurve = curve.Tessellate().ToList();
            var lengthPoints = pointsCurve.Count;

            var vectorFirst = pointsCurve.Last() - pointsCurve.First();

            XYZ normal = null;

            if (lengthPoints.Equals(2))
            {
                var sum = System.Math.Abs(vectorFirst.X) + System.Math.Abs(vectorFirst.Y);
                // A chord with no X or Y extent (|X|+|Y| ≤ 1e-9) is vertical, and crossing it with
                // Z would give zero. Y is used instead: (0,0,5) × Y = (-5,0,0), which normalizes
                // to (-1,0,0).
                var vectorThird = sum > 1e-9 ? XYZ.BasisZ : XYZ.BasisY;
                normal = vectorFirst.CrossProduct(vectorThird).Normalize();
            }
            else
            {
                var index = 0;
                // The pre-increment starts at index 1 and stops before the last point, so only
                // interior points are tried; the end points would give a zero cross product with
                // the chord.
                while (++index < lengthPoints - 1)
                {
                    var vectorSecond = pointsCurve[index] - pointsCurve.First();
                    normal = vectorFirst.CrossProduct(vectorSecond);
                    if (!normal.IsZeroLength())
                    {
                        normal = normal.Normalize();
                        break;
                    }
                }
            }

            return normal;
        }

        /// <summary>
        /// Returns null, not the input, when the rebuilt loop is open. Arcs and splines lose their
        /// shape, because only start points survive, so each edge becomes one straight chord at
        /// height Z.
        /// </summary>
        public static CurveLoop Flat(CurveLoop curveLoop, double Z)
        {
            var curveLoopFlat = new CurveLoop();

            var pointsCurveLoops = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            pointsCurveLoops = pointsCurveLoops.Select(x => new XYZ(x.X, x.Y, Z)).ToList();
            // Duplicates are removed after flattening, so vertices that differed only in Z
            // collapse into one.
            pointsCurveLoops = DistinctPoints(pointsCurveLoops);

            var index = 0;

            // When a point is closer than the tolerance to its successor, the successor is removed
            // and the index stays put, so the same point is checked against the next one. Example:
            // with A, B, C where B is too close to A, B goes and A is compared with C. For the
            // last point the successor is point 0, so the wrap-around edge is checked too.
            while (index < pointsCurveLoops.Count)
            {
                var indexNext = index.Equals(pointsCurveLoops.Count - 1) ? 0 : index + 1;
                var distance = pointsCurveLoops[index].DistanceTo(pointsCurveLoops[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index++;
                else pointsCurveLoops.RemoveAt(indexNext);
            }

            // The last point connects back to the first, so the line count equals the point count.
            for (var index0 = 0; index0 < pointsCurveLoops.Count; index0++)
            {
                var index1 = index0.Equals(pointsCurveLoops.Count - 1) ? 0 : index0 + 1;
                var curve = Line.CreateBound(pointsCurveLoops[index0], pointsCurveLoops[index1]);
                curveLoopFlat.Append(curve);
            }

            if (curveLoopFlat.IsOpen()) return null;

            return curveLoopFlat;
        }

        /// <summary>
        /// Each curve is tessellated, its points are moved to height Z, and a non-periodic
        /// HermiteSpline is fitted through them. A curve whose spline creation throws is skipped
        /// silently, so the result can be shorter than the input and its indices need not match it.
        /// </summary>
        public static List<Curve> Flat(List<Curve> curves, double Z)
        {
            var pointsCurve = new List<List<XYZ>>();
            foreach (var curve in curves)
            {
                var tessellate = curve.Tessellate().ToList();
                pointsCurve.Add(tessellate);
            }

            var pointsList = new List<List<XYZ>>();
            foreach (var pointCurve in pointsCurve)
            {
                var points = pointCurve.Select(x => new XYZ(x.X, x.Y, Z)).ToList();
                pointsList.Add(points);
            }

            var curvesTessellate = new List<Curve>();
            foreach (var points in pointsList)
            {
                try
                {
                    var curve = HermiteSpline.Create(points, false);
                    curvesTessellate.Add(curve);
                }
                catch { }
            }

            return curvesTessellate;
        }

        /// <summary>
        /// True when the two segments share endpoints within 1e-9 in either direction. Example:
        /// (0,0,0)-(1,0,0) matches (1,0,0)-(0,0,0) through the second, swapped test.
        /// </summary>
        public static bool Equals(XYZ pointA0, XYZ pointA1, XYZ pointB0, XYZ pointB1)
        {
            var tolerance = 1e-9;

            if (pointA0.DistanceTo(pointB0) <= tolerance && pointA1.DistanceTo(pointB1) <= tolerance) return true;
            if (pointA0.DistanceTo(pointB1) <= tolerance && pointA1.DistanceTo(pointB0) <= tolerance) return true;
            return false;
        }

        /// <summary>
        /// Candidates are first narrowed to segments whose Distance equals lineFromPoint.Distance
        /// exactly, and then matched by endpoints in either direction. A segment with matching
        /// endpoints but a Distance that differs in any bit is therefore not found.
        /// </summary>
        public static bool Contains(List<CurveSegment> lineFromPoints, CurveSegment lineFromPoint)
        {
            var lines = lineFromPoints.FindAll(x => x.Distance.Equals(lineFromPoint.Distance)).ToList();
            // Any match at all gives true; an empty candidate list gives false.
            return lines.FindAll(x => Terracing.CurveFunctions.CurveFunctions.Equals
                                      (lineFromPoint.PointA, lineFromPoint.PointB, 
                                       x.PointA, x.PointB)).Count.Equals(0) ? false : true;
        }

        /// <summary>
        /// Uses Revit's default tolerance of IsAlmostEqualTo, not the 1e-9 of the four-point
        /// overload.
        /// </summary>
        public static bool Equals(XYZ pointA, XYZ pointB)
        {
            return pointA.IsAlmostEqualTo(pointB);
        }

        /// <summary>
        /// Chains curves greedily in input order. Each curve is appended to the first loop whose
        /// current end matches its start, or is snapped onto a loop end within 0.01, or else starts
        /// a new loop. Curves are never reversed and loops are never merged, so input order
        /// matters. Example: a(0→1), b(1→2), c(2→0) in that order give one closed loop. In the
        /// order b, a, c, a starts its own loop and c follows b, which leaves two open chains, and
        /// both are discarded.
        /// </summary>
        public static List<CurveLoop> GetCurveLoops(List<Curve> curves)
        {
            var curvesLoop = new List<CurveLoop>();
            var tolerancePointDistance = 0.01; //Tolerance between points

            for (var index = 0; index < curves.Count; index++)
            {
                var curve = curves[index];

                var added = false;
                foreach (var cLoop in curvesLoop)
                {
                    // Only the loop's current end is tested, never its start, so a curve that
                    // would connect in front of a loop opens a new loop.
                    var pointEnd = cLoop.Last().GetEndPoint(1);
                    if (curve.GetEndPoint(0).IsAlmostEqualTo(pointEnd))
                    {
                        added = true;
                        cLoop.Append(curve);
                        break;
                    }

                    // A start point within 0.01 of a loop's end, but not almost equal to it, is
                    // snapped to that end. The curve is then replaced by a line from the loop's
                    // end to its second tessellated point, followed by lines through the rest of
                    // its tessellated points. For a straight line, that is its own end point.
                    var tolerance = curve.GetEndPoint(0).DistanceTo(pointEnd);
                    if (tolerance < tolerancePointDistance)
                    {
                        // Snapping goes ahead only if the curve's far end is at least
                        // ShortCurveTolerance from the loop end, so the curve does not shrink to
                        // nothing.
                        tolerance = pointEnd.DistanceTo(curve.GetEndPoint(1));
                        if (tolerance >= GlobalVars.ShortCurveTolerance)
                        {
                            var pointsCurve = curve.Tessellate().ToList();
                            pointsCurve.RemoveAt(0);
                            pointsCurve.Insert(0, pointEnd);

                            // If the first rebuilt segment is too short, nothing is appended to
                            // this loop and the search moves on to the next loop. With no loop
                            // accepting it, the curve starts a new one.
                            if (pointsCurve[0].DistanceTo(pointsCurve[1]) >= GlobalVars.ShortCurveTolerance)
                            {
                                var line = Line.CreateBound(pointsCurve[0], pointsCurve[1]);
                                added = true;
                                cLoop.Append(line);
                                for (var k = 1; k < pointsCurve.Count - 1; k++)
                                {
                                    cLoop.Append(Line.CreateBound(pointsCurve[k], pointsCurve[k + 1]));
                                }
                                break;
                            }
                        }
                    }
                }

                if (!added)
                {
                    var curveLoop = new CurveLoop();
                    // A curve that starts a new loop is kept as the original curve, not
                    // tessellated.
                    curveLoop.Append(curves[index]);

                    curvesLoop.Add(curveLoop);
                }
            }

            // Open chains are dropped without notice, so a curve whose neighbours were never found
            // leaves no trace in the result.
            curvesLoop = curvesLoop.Where(x => x.IsOpen() == false).ToList();

            return curvesLoop;
        }

        /// <summary>
        /// Reorders the list in place and returns the same list. For each position it searches the
        /// later curves for one whose start, or else whose end, lies within 1/192 of a unit of the
        /// current end. That curve moves to the next slot, reversed if it matched by its end.
        /// Example: [a(0→1), b(2→3), c(2→1)] gives c reversed to 1→2 in slot 1 and b in slot 2, and
        /// b's start then matches c's end.
        /// </summary>
        public static List<Curve> SortCurvesContiguous(List<Curve> curves)
        {
            var inch = 1.0 / 12;
            var tolerance = inch / 16;

            for (var index0 = 0; index0 < curves.Count; index0++)
            {
                var pointEnd = curves[index0].GetEndPoint(1);

                for (var index1 = index0 + 1; index1 < curves.Count; index1++)
                {
                    var point = curves[index1].GetEndPoint(0);
                    if (tolerance > point.DistanceTo(pointEnd))
                    {
                        // A match already in the next slot needs no swap; otherwise the two slots
                        // trade places.
                        if (index0 + 1 != index1)
                        {
                            var curve = curves[index0 + 1];
                            curves[index0 + 1] = curves[index1];
                            curves[index1] = curve;
                        }
                        break;
                    }

                    point = curves[index1].GetEndPoint(1);
                    if (tolerance > point.DistanceTo(pointEnd))
                    {
                        // A curve matched by its end point is reversed, so that its start now
                        // meets the previous curve's end.
                        if (index0 + 1 == index1) curves[index0 + 1] = curves[index1].CreateReversed();
                        else
                        {
                            var curve = curves[index0 + 1];
                            curves[index0 + 1] = curves[index1].CreateReversed();
                            curves[index1] = curve;
                        }
                        break;
                    }
                }
            }

            return curves;
        }

        /// <summary>
        /// SimplificationStraightLines returns null for null or loops of fewer than three curves,
        /// and ?? then keeps the input. The list returned is whatever
        /// Clipper.ClipperCurveLoop.SimplifyPolygon produces for the simplified loop.
        /// </summary>
        public static List<CurveLoop> SimplificationCurveLoop(this CurveLoop curveLoop)
        {
            curveLoop = SimplificationStraightLines(curveLoop) ?? curveLoop;
            curveLoop = CurveFunctionsNamespace.CurveFunctions.SimplificationPoints(curveLoop);

            var c = Clipper.ClipperCurveLoop.SimplifyPolygon(curveLoop);
            return c;
        }

        /// <summary>
        /// Both endpoints of every curve are collected. In a closed loop each vertex appears as one
        /// curve's end and the next curve's start, and DistinctPoints keeps its first occurrence.
        /// Because the start points are listed first, the vertices stay in loop order.
        /// </summary>
        public static CurveLoop SimplificationStraightLines(CurveLoop curveLoop)
        {
            if (curveLoop == null) return null;
            if (curveLoop.Count() < 3) return null;
            var points = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            points.AddRange(curveLoop.Select(x => x.GetEndPoint(1)).ToList());
            points = Terracing.CurveFunctions.CurveFunctions.DistinctPoints(points);

            var index = 0;
            // Removes every vertex whose incoming and outgoing directions are almost equal, that
            // is, a straight pass-through point. Example: in (0,0),(1,0),(2,0),(2,1),(0,1), vertex
            // (1,0) has (1,0,0) on both sides and is removed. The index is not advanced, so the
            // next vertex is tested against its new neighbour.
            while (index < points.Count)
            {
                var indexPrevious = index.Equals(0) ? points.Count - 1 : index - 1;
                var indexNext = index.Equals(points.Count - 1) ? 0 : index + 1;
                var vecPrevious = (points[index] - points[indexPrevious]).Normalize();
                var vecNext = (points[indexNext] - points[index]).Normalize();

                if (vecPrevious.IsAlmostEqualTo(vecNext)) points.Remove(points[index]);
                else index++;
            }

            index = 0;

            while (index < points.Count)
            {
                var indexNext = index.Equals(points.Count - 1) ? 0 : index + 1;
                var distance = points[index].DistanceTo(points[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index++;
                else points.RemoveAt(indexNext);
            }

            // With fewer than three vertices left no polygon can be built, so the loop passed in
            // is returned.
            if (points.Count < 3) return curveLoop;
            var curveLoopNew = new CurveLoop();

            for (var index0 = 0; index0 < points.Count; index0++)
            {
                var index1 = index0.Equals(points.Count - 1) ? 0 : index0 + 1;
                var curve = Line.CreateBound(points[index0], points[index1]);
                curveLoopNew.Append(curve);
            }

            if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;

            return curveLoop;
        }

        /// <summary>
        /// The vertices are simplified in 2D, and every output point takes the Z of the first
        /// curve's start, so a sloped loop comes back flat at that height.
        /// </summary>
        public static CurveLoop SimplificationPoints(CurveLoop curveLoop)
        {
            var Z = curveLoop.First().GetEndPoint(0).Z;
            var tolerance = 0.1;
            var excludeFinalPoint = false;

            var pointsCurveLoops = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            pointsCurveLoops = DistinctPoints(pointsCurveLoops);

            var points = pointsCurveLoops.Select(x => new System.Windows.Point(x.X, x.Y)).ToList();
            // The tolerance of 0.1 and excludeFinalPoint false are passed to
            // SimplificationHelpers.Simplify; points are compared with == on System.Windows.Point.
            pointsCurveLoops = CurveFunctionsNamespace.Simplification.SimplificationHelpers.
                Simplify(points, (p1, p2) => p1 == p2, p => p.X, p => p.Y, tolerance, excludeFinalPoint).
                Select(x => new XYZ(x.X, x.Y, Z)).ToList();

            var index = 0;

            while (index < pointsCurveLoops.Count)
            {
                var indexNext = index.Equals(pointsCurveLoops.Count - 1) ? 0 : index + 1;
                var distance = pointsCurveLoops[index].DistanceTo(pointsCurveLoops[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index++;
                else pointsCurveLoops.RemoveAt(indexNext);
            }

            var curveLoopNew = new CurveLoop();

            for (var i = 0; i < pointsCurveLoops.Count; i++)
            {
                var i2 = i.Equals(pointsCurveLoops.Count - 1) ? 0 : i + 1;
                var curve = Line.CreateBound(pointsCurveLoops[i], pointsCurveLoops[i2]);
                curveLoopNew.Append(curve);
            }

            if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;

            return curveLoop;
        }

        /// <summary>
        /// Does only the short-edge pass on the start points, keeping each point's own Z and doing
        /// no deduplication. Example: with start points A, B, C, D and C closer than the tolerance
        /// to B, C is dropped and B links straight to D.
        /// </summary>
        public static CurveLoop Simplification(CurveLoop curveLoop)
        {
            var pointsBoundary = curveLoop.Select(x => x.GetEndPoint(0)).ToList();

            var index = 0;

            while (index < pointsBoundary.Count)
            {
                var indexNext = index.Equals(pointsBoundary.Count - 1) ? 0 : index + 1;
                var distance = pointsBoundary[index].DistanceTo(pointsBoundary[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index++;
                else pointsBoundary.RemoveAt(indexNext);
            }

            var curveLoopNew = new CurveLoop();

            for (var index0 = 0; index0 < pointsBoundary.Count; index0++)
            {
                var index1 = index0.Equals(pointsBoundary.Count - 1) ? 0 : index0 + 1;
                var curve = Line.CreateBound(pointsBoundary[index0], pointsBoundary[index1]);
                curveLoopNew.Append(curve);
            }

            if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;

            return curveLoop;
        }

        /// <summary>
        /// Walks the curves from index 1 and pairs each one with its successor, wrapping to curve 0
        /// for the last one. Pairs whose starting directions differ by at most PI/15 (12 degrees)
        /// are sampled into points. At a sharper turn, the points gathered so far are fitted with a
        /// HermiteSpline, and the original curves indexFirst..indexStart are used if the fit
        /// throws. The first curve is always taken as it is.
        /// </summary>
        public static CurveLoop SimplificationHermiteSplines(CurveLoop curveLoop)
        {
            var curveLoopNew = new CurveLoop();

            var curves = new List<Curve>();
            var points = new List<XYZ>();
            var curvesList = curveLoop.ToList();
            curves.Add(curvesList.First());

            var indexFirst = 1;

            for (var indexStart = 1; indexStart < curvesList.Count; indexStart++)
            {
                var indexEnd = indexStart.Equals(curvesList.Count - 1) ? 0 : indexStart + 1;

                var pointsT = curvesList[indexStart].Tessellate().ToList();
                var pointsX = curvesList[indexEnd].Tessellate().ToList();
                // A tessellation begins at the curve's start point, so the first two points give
                // the direction in which the curve leaves its start.
                var vector0 = (pointsT[1] - pointsT[0]).Normalize();
                var vector1 = (pointsX[1] - pointsX[0]).Normalize();

                var angle = vector0.AngleTo(vector1);
                // Example: directions (1,0,0) and one turned 10 degrees give about 0.175 rad,
                // which is within PI/15 ≈ 0.209, so both curves are sampled.
                if (angle <= System.Math.PI / 15)
                {
                    var step = 0.1;
                    var index = 0.0;

                    // Samples normalized parameters from 0 in steps of 0.1 while they do not
                    // exceed 1. If Evaluate throws, the whole tessellation is added in place of
                    // that one sample.
                    while (index <= 1)
                    {
                        try
                        {
                            var point = curvesList[indexStart].Evaluate(index, false);
                            points.Add(point);
                        }
                        catch
                        {
                            points.AddRange(pointsT);
                        }

                        index += step;
                    }

                    index = 0;

                    while (index <= 1)
                    {
                        try
                        {
                            var point = curvesList[indexEnd].Evaluate(index, false);
                            points.Add(point);
                        }
                        catch
                        {
                            points.AddRange(pointsX);
                        }

                        index += step;
                    }

                }
                else
                {
                    // Pending points are deduplicated before fitting, because repeated points,
                    // such as the shared end of two sampled curves, are not useful to the spline
                    // fit.
                    if (points.Count > 0)
                    {
                        points = DistinctPoints(points);

                        try
                        {
                            var curveNew = HermiteSpline.Create(points, false);
                            curves.Add(curveNew);
                        }
                        catch
                        {
                            var getRange = curvesList.GetRange(indexFirst, indexStart - indexFirst + 1);
                            curves.AddRange(getRange);
                        }
                    }
                    else
                    {
                        curves.Add(curvesList[indexStart]);
                    }

                    // Marks where the next run of gently turning curves begins, for the fallback
                    // range above.
                    indexFirst = indexStart + 1;
                }
            }

            return curveLoop;
        }

        /// <summary>
        /// Each point is written as invariant-culture text, the first occurrence of each text is
        /// kept in input order, and the text is parsed back into new XYZ objects. Equality is
        /// therefore exact equality of the formatted text, not a distance tolerance. Example:
        /// (1,2,0),(3,4,0),(1,2,0) gives (1,2,0),(3,4,0).
        /// </summary>
        public static List<XYZ> DistinctPoints(this List<XYZ> points)
        {
            // AsOrdered keeps the parallel formatting in input order, which is what lets Distinct
            // keep first occurrences in loop order.
            var s = points.AsParallel().AsOrdered().Select(x => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1}, {2})", x.X, x.Y, x.Z)).ToList();
            s = s.Distinct().Select(x => x.Replace("(", string.Empty).Replace(")", string.Empty)).
                Select(x => x.Replace(" ", string.Empty)).ToList();

            var list = new List<XYZ>();
            foreach (var p in s)
            {
                // The invariant culture matters here: a comma decimal separator would clash with
                // splitting on ','. Example: "1.5,2,0" splits into "1.5", "2" and "0".
                var pStr = p.Split(new string[] { ",", }, System.StringSplitOptions.RemoveEmptyEntries).
                    ToList();
                var x = System.Convert.ToDouble(pStr[0], System.Globalization.CultureInfo.InvariantCulture);
                var y = System.Convert.ToDouble(pStr[1], System.Globalization.CultureInfo.InvariantCulture);
                var z = System.Convert.ToDouble(pStr[2], System.Globalization.CultureInfo.InvariantCulture);
                var pNew = new XYZ(x, y, z);

                list.Add(pNew);
            }

            return list;
        }

        /// <summary>
        /// Like SimplificationPoints, but it gathers both endpoints of each curve, uses a much
        /// smaller tolerance than 0.1, and returns null for null or loops of fewer than three
        /// curves.
        /// </summary>
        public static CurveLoop SimplificationCurveLoopNew(CurveLoop curveLoop)
        {
            if (curveLoop == null) return null;
            if (curveLoop.Count() < 3) return null;
            var Z = curveLoop.First().GetEndPoint(0).Z;
            var tolerance = 0.0032808398950131233;
            var excludeFinalPoint = false;

            var points = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            points.AddRange(curveLoop.Select(x => x.GetEndPoint(1)).ToList());
            points = DistinctPoints(points);

            var pointsXYZ = points.Select(x => new System.Windows.Point(x.X, x.Y)).ToList();

            points = CurveFunctionsNamespace.Simplification.SimplificationHelpers.
                Simplify(pointsXYZ, (p1, p2) => p1.Equals(p2), p => p.X, p => p.Y, tolerance, excludeFinalPoint).
                Select(x => new XYZ(x.X, x.Y, Z)).ToList();

            var index = 0;

            while (index < points.Count)
            {
                var indexNext = index.Equals(points.Count - 1) ? 0 : index + 1;
                var distance = points[index].DistanceTo(points[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index++;
                else points.RemoveAt(indexNext);
            }

            // Too few vertices after simplifying leaves the input loop untouched.
            if (points.Count < 3) return curveLoop;

            var curveLoopNew = new CurveLoop();

            for (var i = 0; i < points.Count; i++)
            {
                var i2 = i.Equals(points.Count - 1) ? 0 : i + 1;
                var curve = Line.CreateBound(points[i], points[i2]);
                curveLoopNew.Append(curve);
            }

            if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;
            return curveLoop;
        }

        /// <summary>
        /// ClipperLib works on integers, so X and Y are rounded to 5 decimals and multiplied by
        /// 10^6. Example: 1.234567 rounds to 1.23457 and scales to 1234570. SimplifyPolygon with
        /// the positive fill rule splits self-intersections into simple polygons.
        /// </summary>
        public static CurveLoop SimplifyPolygon(CurveLoop curveLoop)
        {
            if (curveLoop == null) return null;
            if (curveLoop.Count() < 3) return null;

            var Z = curveLoop.First().GetEndPoint(0).Z;
            var decimals = 5;
            var factor = (long)System.Math.Pow(10, decimals + 1);
            var points = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            points.AddRange(curveLoop.Select(x => x.GetEndPoint(1)).ToList());
            points = CurveFunctionsNamespace.CurveFunctions.DistinctPoints(points);

            var polyIntPoints = new List<ClipperLib.IntPoint>();
            foreach (var p in points)
            {
                var x = (long)(System.Math.Round(p.X, decimals) * factor);
                var y = (long)(System.Math.Round(p.Y, decimals) * factor);
                var intPoint = new ClipperLib.IntPoint(x, y);
                polyIntPoints.Add(intPoint);
            }

            var pointsSuitablePolygon = new List<ClipperLib.IntPoint>(polyIntPoints.Count);
            pointsSuitablePolygon.AddRange(polyIntPoints);
            var polygons = ClipperLib.Clipper.SimplifyPolygon(pointsSuitablePolygon, ClipperLib.PolyFillType.pftPositive);

            // Each resulting polygon that closes overwrites curveLoop, so with several polygons
            // the last closed one is returned. A polygon with fewer than three points returns at
            // once with whatever loop is held at that moment.
            foreach (var polygon in polygons)
            {
                var points1 = new List<XYZ>();

                for (var index = 0; index < polygon.Count; index++)
                {
                    // Dividing by the same factor restores model units; Z comes from the first
                    // curve's start, as Clipper keeps only X and Y.
                    var x = (double)polygon[index].X / factor;
                    var y = (double)polygon[index].Y / factor;
                    points1.Add(new XYZ(x, y, Z));
                }

                var index0 = 0;

                while (index0 < points1.Count)
                {
                    var indexNext = index0.Equals(points1.Count - 1) ? 0 : index0 + 1;
                    var distance = points1[index0].DistanceTo(points1[indexNext]);

                    if (distance >= GlobalVars.ShortCurveTolerance) index0++;
                    else points1.RemoveAt(indexNext);
                }

                if (points1.Count < 3) return curveLoop;

                var curveLoopNew = new CurveLoop();

                for (var i = 0; i < points1.Count; i++)
                {
                    var i2 = i.Equals(points1.Count - 1) ? 0 : i + 1;
                    var curve = Line.CreateBound(points1[i], points1[i2]);
                    curveLoopNew.Append(curve);
                }

                if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;
            }

            return curveLoop;
        }

        /// <summary>
        /// Uses the same integer scaling as SimplifyPolygon but with 4 decimals and a factor of
        /// 10^5; for example 2.71828 becomes 2.7183 and then 271830. Clipper's CleanPolygon then
        /// removes near-duplicate and near-collinear vertices within a distance of 0.1 in those
        /// integer units. Only null or an empty loop gives null.
        /// </summary>
        public static CurveLoop CleanPolygon(CurveLoop curveLoop)
        {
            if (curveLoop == null) return null;
            if (curveLoop.Count().Equals(0)) return null;

            var Z = curveLoop.First().GetEndPoint(0).Z;
            var decimals = 4;
            var factor = (long)System.Math.Pow(10, decimals + 1);
            var points = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            points.AddRange(curveLoop.Select(x => x.GetEndPoint(1)).ToList());
            points = CurveFunctionsNamespace.CurveFunctions.DistinctPoints(points);

            var polyIntPoints = new List<ClipperLib.IntPoint>();
            foreach (var p in points)
            {
                var x = (long)(System.Math.Round(p.X, decimals) * factor);
                var y = (long)(System.Math.Round(p.Y, decimals) * factor);
                var intPoint = new ClipperLib.IntPoint(x, y);
                polyIntPoints.Add(intPoint);
            }

            var pointsSuitablePolygon = new List<ClipperLib.IntPoint>(polyIntPoints.Count);
            pointsSuitablePolygon.AddRange(polyIntPoints);
            var polygon = ClipperLib.Clipper.CleanPolygon(pointsSuitablePolygon, 0.1);

            var points1 = new List<XYZ>();

            for (var index = 0; index < polygon.Count; index++)
            {
                var x = (double)polygon[index].X / factor;
                var y = (double)polygon[index].Y / factor;
                points1.Add(new XYZ(x, y, Z));
            }

            var index0 = 0;

            while (index0 < points1.Count)
            {
                var indexNext = index0.Equals(points1.Count - 1) ? 0 : index0 + 1;
                var distance = points1[index0].DistanceTo(points1[indexNext]);

                if (distance >= GlobalVars.ShortCurveTolerance) index0++;
                else points1.RemoveAt(indexNext);
            }

            var curveLoopNew = new CurveLoop();

            for (var i = 0; i < points1.Count; i++)
            {
                var i2 = i.Equals(points1.Count - 1) ? 0 : i + 1;
                var curve = Line.CreateBound(points1[i], points1[i2]);
                curveLoopNew.Append(curve);
            }

            if (!curveLoopNew.IsOpen()) curveLoop = curveLoopNew;

            return curveLoop;
        }
        /// <summary>
        /// Walks a Clipper PolyNode tree depth-first, adding each node's contour before its
        /// children's, together with its hole flag. Nodes with empty contours, such as a tree root,
        /// are skipped but their children are still visited.
        /// </summary>
        public static void GetAllContours(ClipperLib.PolyNode node, 
            ref List<(List<ClipperLib.IntPoint> contour, bool isHole)> solution)
        {
            if (node.Contour.Count > 0)
                solution.Add((node.Contour, node.IsHole));

            if (node.Childs.Count > 0)
            {
                foreach (var nodeChild in node.Childs) GetAllContours(nodeChild, ref solution);
            }
        }

        /// <summary>
        /// A lazy iterator: nothing is evaluated until the result is enumerated. The parameter step
        /// is the parameter range divided by length/step, which equals step in length only where
        /// parameter grows evenly with length. Example: a line of length 10 with parameters 0..10
        /// and step 3 yields parameters 0, 3, 6 and 9, then the end point at 10. A curve no longer
        /// than step yields just its two endpoints.
        /// </summary>
        public static IEnumerable<XYZ> Divide(Curve curve, double step)
        {
            if (curve.Length > step)
            {
                var startParameter = curve.GetEndParameter(0);
                var endParameter = curve.GetEndParameter(1);
                var parameterStep = (endParameter - startParameter) / (curve.Length / step);
                var parameterSum = startParameter;
                do
                {
                    yield return curve.Evaluate(parameterSum, false);
                    parameterSum += parameterStep;
                } while (parameterSum < endParameter);

                // The end point is added unless the last returned point lies within 0.001 of it
                // in parameter space.
                if (System.Math.Abs(parameterSum - parameterStep - endParameter) > 0.001)
                    yield return curve.GetEndPoint(1);
            }
            else
            {
                yield return curve.GetEndPoint(0);
                yield return curve.GetEndPoint(1);
            }
        }

        /// <summary>
        /// Leaves a counterclockwise loop (seen from +Z) as it is and reverses any other one. If
        /// the reversal fails, CreateReversed hands back the input, so the result can still be
        /// clockwise.
        /// </summary>
        public static CurveLoop ReverseCurveLoop(this CurveLoop curveLoop)
        {
            if (!curveLoop.IsCounterclockwise(XYZ.BasisZ)) curveLoop = CreateReversed(curveLoop);
            return curveLoop;
        }

        /// <summary>
        /// Delegates to Revit's IFC exporter utility, wrapping the single loop in a one-element
        /// list.
        /// </summary>
        public static double GetArea(this CurveLoop curveLoop)
        {
            var area = Autodesk.Revit.DB.IFC.ExporterIFCUtils.
                ComputeAreaOfCurveLoops(new List<CurveLoop>() { curveLoop });
            return area;
        }

        /// <summary>
        /// Reverses the order of the curves and the direction of each one, so a(P→Q), b(Q→R),
        /// c(R→P) becomes c'(P→R), b'(R→Q), a'(Q→P). Any exception from CurveLoop.Create is
        /// swallowed and the original loop is returned.
        /// </summary>
        public static CurveLoop CreateReversed(CurveLoop curveLoop)
        {
            CurveLoop s = null;

            try
            {
                var list = curveLoop.Reverse().Select(x => x.CreateReversed()).ToList();
                s = CurveLoop.Create(list);
            }
            catch
            {
            }

            if (s != null) return s;
            else return curveLoop;
        }

        public static CurveLoop ScalePolygon(CurveLoop curveLoop, double offset)
        {
            return null;
        }
    }
}
