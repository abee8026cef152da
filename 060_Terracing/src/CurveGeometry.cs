/*
 * Static helpers that turn Revit curves into flat, closed CurveLoops and tidy them. Several loop
 * cleaners follow one pattern. They take the curves' endpoints and drop repeated points with
 * DeduplicatePoints, which rounds to three decimals. They then flatten or transform the points and
 * delete any point within RevitContext.Tolerance of its cyclic successor, so Line.CreateBound
 * always gets distinct ends. Finally they rebuild a polygon of straight lines and keep it only if
 * it closes. CreateCurveLoop and ChainCurvesInOrder assemble loops from loose curves, and the
 * Clipper-based cleaners move coordinates to a scaled integer grid and back; no state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.UI.Events;

using System.Windows;
using Terracing.CurveFunctions.Simplification;

using g3;

using ClipperLib;

internal sealed class CurveGeometry
{
    /// <summary>
    /// Builds a unit vector perpendicular to the chord from the curve's first to last tessellated
    /// point.
    /// </summary>
    private static XYZ GetCurveNormal(Curve curve)
    {
        double num = 1E-09;
        XYZ xyz = null;
        List<XYZ> list = curve.Tessellate().ToList();
        XYZ xyz2 = list.Last<XYZ>() - list.First<XYZ>();
        // A two-point tessellation is a straight line, so the chord is crossed with Z. It is
        // crossed with Y instead when its X and Y parts sum to no more than 1e-9, meaning the
        // chord is vertical and crossing it with Z would give a zero vector.
        if (list.Count == 2)
        {
            xyz = ((Math.Abs(xyz2.X) + Math.Abs(xyz2.Y) > num) ? XYZ.BasisZ : XYZ.BasisY);
            xyz = xyz2.CrossProduct(xyz).Normalize();
        }
        else
        {
            // Otherwise each point's offset from the first point is crossed with the chord until
            // one is not parallel to it, giving the normal of the plane holding the curve. Index 0
            // always yields zero, so the first usable point is index 1. If every tested point lies
            // on the chord's line, the last zero-length cross product is returned unnormalized.
            for (int i = 0; i < list.Count - 1; i++)
            {
                xyz = list[i] - list.First<XYZ>();
                xyz = xyz2.CrossProduct(xyz);
                if (!xyz.IsZeroLength())
                {
                    xyz = xyz.Normalize();
                    break;
                }
            }
        }
        return xyz;
    }

    /// <summary>
    /// Despite the parameter name, offset is used as the Z value that every vertex is moved to. The
    /// loop is rebuilt only from each curve's start point, so arcs become straight chords, and null
    /// is returned when the rebuilt loop is open.
    /// </summary>
    public static CurveLoop OffsetCurveLoop(CurveLoop PrimaryLoop, double offset)
    {
        var result = new CurveLoop();
        var list = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
        list = list.Select(q => new XYZ(q.X, q.Y, offset)).ToList();
        // Deduplication also snaps every coordinate to 0.001.
        list = DeduplicatePoints(list);

        // Walks the points as a ring, where the successor of the last index is point 0. When a
        // point lies within RevitContext.Tolerance of its successor, the successor is removed and
        // the same point is tested again against its new successor.
        for (var index = 0; index < list.Count;)
        {
            var i = index.Equals(list.Count - 1) ? 0 : index + 1;

            var d = list[index].DistanceTo(list[i]);

            if (d >= RevitContext.Tolerance)
                index++;
            else
                list.RemoveAt(i);
        }

        // Joins each point to the next and the last back to the first, closing the polygon.
        for (var i = 0; i < list.Count; i++)
        {
            var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
            Curve curve = Line.CreateBound(list[i], list[endI]);
            result.Append(curve);
        }
        if (result.IsOpen())
        {
            return null;
        }
        else return result;
    }

    /// <summary>
    /// Fits a Hermite spline through the tessellated points of each curve.
    /// </summary>
    public static List<Curve> FitHermiteSplines(List<Curve> paramsCurves, double num)
    {
        List<List<XYZ>> list = new List<List<XYZ>>();
        foreach (Curve curve in paramsCurves)
        {
            List<XYZ> item = curve.Tessellate().ToList();
            list.Add(item);
        }
        List<List<XYZ>> list2 = new List<List<XYZ>>();
        // Every tessellated point is flattened to Z = num before fitting.
        foreach (List<XYZ> list3 in list)
        {
            List<XYZ> item2 = (from q in list3
                               select new XYZ(q.X, q.Y, num)).ToList<XYZ>();
            list2.Add(item2);
        }
        List<Curve> list4 = new List<Curve>();
        foreach (List<XYZ> pts in list2)
        {
            // A curve whose points HermiteSpline.Create rejects is skipped silently. The output
            // can therefore be shorter than paramsCurves, and its indexes need not match the
            // input's.
            try
            {
                Curve item3 = HermiteSpline.Create(pts, false);
                list4.Add(item3);
            }
            catch { continue; }
        }
        return list4;
    }

    /// <summary>
    /// True when both segments share endpoints within 1e-9 in either direction, so A→B matches both
    /// A→B and B→A.
    /// </summary>
    public static bool AreSamePointPairs(XYZ firstStart, XYZ firstEnd, XYZ secondStart, XYZ secondEnd)
    {
        double tolerance = 1E-09;
        bool flag = (firstStart.DistanceTo(secondStart) <= tolerance && firstEnd.DistanceTo(secondEnd) <= tolerance) || (firstStart.DistanceTo(secondEnd) <= tolerance && firstEnd.DistanceTo(secondStart) <= tolerance);
        bool result;
        if (flag)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Filters by PointStart, then by PointEnd, both compared with ==. Direction matters, so a
    /// segment stored reversed does not count as a match.
    /// </summary>
    public static bool HasMatchingSegment(List<DirectedSegment> originalCurves, DirectedSegment currentCurve)
    {
        List<DirectedSegment> list = originalCurves.FindAll(q => q.PointStart == currentCurve.PointStart);
        int count = list.FindAll(q => q.PointEnd == currentCurve.PointEnd).Count;
        bool flag = count != 0;
        return flag;
    }

    /// <summary>
    /// Uses the Revit API's default tolerance of IsAlmostEqualTo, not the 1e-9 used in
    /// AreSamePointPairs.
    /// </summary>
    public static bool ArePointsEqual(XYZ pointA, XYZ pointB)
    {
        return (pointA.IsAlmostEqualTo(pointB));
    }

    /// <summary>
    /// Greedily groups curves, in list order, into loops that grow only at their end. A curve joins
    /// the first existing loop whose last end point it continues; otherwise it starts a new loop.
    /// Loops are never merged later and are not checked for closure, so input order decides the
    /// grouping.
    /// </summary>
    public static List<CurveLoop> CreateCurveLoop(List<Curve> curves)
    {
        List<CurveLoop> temp = new List<CurveLoop>();
        double minThresholdDistance = 0.01;
        for (int i = 0; i < curves.Count; i++)
        {
            bool isCurveLoopFind = false;
            // Loops are tried in creation order, and for each one the exact test comes before the
            // near-miss test. A near miss on an earlier loop therefore wins over an exact fit on a
            // later one.
            foreach (var currentCurveLoop in temp)
            {
                XYZ lastEndPoint = currentCurveLoop.Last().GetEndPoint(1);

                if (curves[i].GetEndPoint(0).IsAlmostEqualTo(lastEndPoint))
                {
                    isCurveLoopFind = true;
                    currentCurveLoop.Append(curves[i]);
                    break;
                }

                // Near misses under 0.01 are bridged with a straight line from the loop end to the
                // curve's second tessellated point, followed by straight lines through the rest of
                // its tessellated points.
                double dist = curves[i].GetEndPoint(0).DistanceTo(lastEndPoint);
                // The bridge is skipped when the curve's far end also lies within
                // RevitContext.Tolerance of the loop end, since the curve would collapse to
                // nothing. Example: loop end (0,0,0) and a line from (0.005,0,0) to (1,0,0) give a
                // gap of 0.005 < 0.01. The tessellation [(0.005,0,0),(1,0,0)] becomes
                // [(0,0,0),(1,0,0)], and one line from the origin is appended.
                if (dist < minThresholdDistance)
                {
                    dist = lastEndPoint.DistanceTo(curves[i].GetEndPoint(1));
                    if (dist >= RevitContext.Tolerance)
                    {

                        var coordinatesOnCurves = curves[i].Tessellate().ToList();

                        coordinatesOnCurves.RemoveAt(0);

                        coordinatesOnCurves.Insert(0, lastEndPoint);
                        // If the first bridged step is shorter than RevitContext.Tolerance,
                        // nothing is appended and the search moves on to the next loop.
                        if (coordinatesOnCurves[0].DistanceTo(coordinatesOnCurves[1]) >= RevitContext.Tolerance)
                        {
                            Curve curveOnCurve = Line.CreateBound(coordinatesOnCurves[0], coordinatesOnCurves[1]);
                            isCurveLoopFind = true;
                            currentCurveLoop.Append(curveOnCurve);
                            for (var k = 1; k < coordinatesOnCurves.Count - 1; k++)
                            {
                                currentCurveLoop.Append(Line.CreateBound(coordinatesOnCurves[k], coordinatesOnCurves[k + 1]));
                            }
                            break;
                        }
                    }
                }

            }
            // A curve that fits no existing loop opens a new one.
            if (!isCurveLoopFind)
            {
                var CurveLoop = new CurveLoop();
                CurveLoop.Append(curves[i]);

                temp.Add(CurveLoop);
            }
        }
        temp = temp.Where(q => q != null).ToList();
        return temp;
    }

    /// <summary>
    /// Reorders curves in place and returns the same list, so that each curve's end meets the next
    /// curve's start within num = 1/192 ≈ 0.0052. For slot i it takes the first later curve j that
    /// fits and moves it to slot i + 1, swapping the old occupant into j.
    /// </summary>
    public static List<Curve> ChainCurvesInOrder(List<Curve> curves)
    {
        double num = 0.08333333333333333 / 16.0;
        for (int i = 0; i < curves.Count; i++)
        {
            XYZ endPoint = curves[i].GetEndPoint(1);
            XYZ xyz;
            // At each j the start point is tested before the end point, and an end-point match is
            // reversed before it is placed. Example with [A 0→1, B 5→6, C 2→1]: for A, B fits
            // neither way but C's end is 1, so C reversed (1→2) goes to slot 1 and B moves to slot
            // 2. If no later curve fits, slot i + 1 keeps its curve.
            for (int j = i + 1; j < curves.Count; j++)
            {
                xyz = curves[j].GetEndPoint(0);
                bool flag = num > xyz.DistanceTo(endPoint);
                if (flag)
                {
                    bool flag2 = i + 1 != j;
                    if (flag2)
                    {
                        Curve curve = curves[i + 1];
                        curves[i + 1] = curves[j];
                        curves[j] = curve;
                        break;
                    }
                    break;
                }
                else
                {
                    xyz = curves[j].GetEndPoint(1);
                    bool flag3 = num > xyz.DistanceTo(endPoint);
                    if (flag3)
                    {
                        bool flag4 = i + 1 == j;
                        if (flag4)
                        {
                            curves[i + 1] = curves[j].CreateReversed();
                            break;
                        }
                        Curve curve2 = curves[i + 1];
                        curves[i + 1] = curves[j].CreateReversed();
                        curves[j] = curve2;
                        break;
                    }
                }
            }
        }
        return curves;
    }

    /// <summary>
    /// Runs three cleanups in a fixed order: collinear-vertex removal, SimplifyCurveLoop with
    /// tolerance 0.1, then CurveLoopSimplifier.ClipAndSimplifyLoops, which produces the returned
    /// list.
    /// </summary>
    public static List<CurveLoop> NormalizeLoops(CurveLoop currenCurve)
    {
        currenCurve = RemoveCollinearPoints(currenCurve);
        currenCurve = SimplifyCurveLoop(currenCurve);
        var temp = CurveLoopSimplifier.ClipAndSimplifyLoops(currenCurve);
        return temp;
    }

    /// <summary>
    /// Returns null for a null loop or one with fewer than three curves. When cleanup leaves fewer
    /// than three points or an open loop, it returns the input unchanged.
    /// </summary>
    public static CurveLoop RemoveCollinearPoints(CurveLoop PrimaryLoop)
    {
        if (PrimaryLoop == null) return null;
        if (PrimaryLoop.Count() >= 3)
        {
            // Start and end points are gathered together. In a closed loop every end repeats the
            // next start, so after deduplication the list holds the vertices in loop order,
            // rounded to 0.001. A vertex the outline visits twice is kept only once.
            var list = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
            list.AddRange(PrimaryLoop.Select(q => q.GetEndPoint(1)).ToList());
            list = DeduplicatePoints(list);
            // Drops a vertex when its incoming and outgoing directions match, then retests the
            // same index against its new neighbours. Example: in (0,0),(1,0),(2,0),(2,2),(0,2),
            // both directions at (1,0) are (1,0,0), so that vertex goes. A vertex where the path
            // doubles back has opposite directions and stays.
            for (var index = 0; index < list.Count;)
            {
                var prev = index.Equals(0) ? list.Count - 1 : index - 1;
                var i = index.Equals(list.Count - 1) ? 0 : index + 1;
                var normal1 = (list[index] - list[prev]).Normalize();
                var normal2 = (list[i] - list[index]).Normalize();
                if (normal1.IsAlmostEqualTo(normal2))
                {
                    list.Remove(list[index]);
                }
                else
                    index++;

            }

            // Prunes points within RevitContext.Tolerance of their successor, as in
            // OffsetCurveLoop, so each Line.CreateBound below gets two distinct points.
            for (var index = 0; index < list.Count;)
            {

                var i = index.Equals(list.Count - 1) ? 0 : index + 1;
                var d = list[index].DistanceTo(list[i]);

                if (d >= RevitContext.Tolerance)
                    index++;
                else
                    list.RemoveAt(i);
            }
            if (list.Count < 3)
            {
                return PrimaryLoop;
            }
            else
            {
                var result = new CurveLoop();
                for (var i = 0; i < list.Count; i++)
                {
                    var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
                    Curve curve = Line.CreateBound(list[i], list[endI]);
                    result.Append(curve);
                }
                // An open rebuild is discarded and the input loop is returned instead.
                if (result.IsOpen())
                {
                }
                else
                {
                    PrimaryLoop = result;
                }
                return PrimaryLoop;
            }
        }
        return null;

    }

    /// <summary>
    /// Works only on the start points, so curved edges become chords, and flattens the result to
    /// the Z of the first curve's start point. The loop needs at least one curve because First() is
    /// called on it.
    /// </summary>
    public static CurveLoop SimplifyCurveLoop(CurveLoop PrimaryLoop)
    {
        var z = PrimaryLoop.First().GetEndPoint(0).Z;
        double tolerance = 0.1;
        bool simplify = false;
        var list = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
        list = DeduplicatePoints(list);

        System.Collections.Generic.List<System.Windows.Point> tPoints = list.Select(q => new System.Windows.Point(q.X, q.Y)).ToList();

        // Points go to SimplificationHelpers.Simplify as 2D points with tolerance 0.1 and the
        // simplify flag set to false. Equality is Point.Equals, and coordinates are read from X
        // and Y.
        list = SimplificationHelpers.Simplify(tPoints, (x, y) => x.Equals(y), x => x.X, x => x.Y, tolerance, simplify)
            .Select(q => new XYZ(q.X, q.Y, z)).ToList();

        // Prunes and rebuilds as in RemoveCollinearPoints, but with no lower bound on the point
        // count; an open result leaves the input in place.
        for (var index = 0; index < list.Count;)
        {
            int endIndex = index.Equals(list.Count - 1) ? 0 : index + 1;
            double distance = list[index].DistanceTo(list[endIndex]);

            if (distance >= RevitContext.Tolerance)
                index++;
            else
                list.RemoveAt(endIndex);
        }

        var result = new CurveLoop();
        for (var i = 0; i < list.Count; i++)
        {
            var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
            Curve currentCurve = Line.CreateBound(list[i], list[endI]);
            result.Append(currentCurve);
        }
        if (result.IsOpen())
        {
        }
        else
        {
            PrimaryLoop = result;
        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Unlike the other rebuilders, this one skips deduplication and keeps each start point's own
    /// Z, so only near-coincident consecutive points are merged. Curves still become straight
    /// chords between start points.
    /// </summary>
    public static CurveLoop RemoveShortSegments(CurveLoop PrimaryLoop)
    {
        var list = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();

        for (var index = 0; index < list.Count;)
        {

            var i = index.Equals(list.Count - 1) ? 0 : index + 1;
            var d = list[index].DistanceTo(list[i]);

            if (d >= RevitContext.Tolerance)
                index++;
            else
                list.RemoveAt(i);
        }

        var result = new CurveLoop();
        for (var i = 0; i < list.Count; i++)
        {
            var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
            Curve curve = Line.CreateBound(list[i], list[endI]);
            result.Append(curve);
        }
        if (result.IsOpen())
        {

        }
        else
        {
            PrimaryLoop = result;
        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Walks the curves from index 1, comparing the direction of each curve's first tessellated
    /// chord with the next curve's; the last curve wraps to index 0. Only start directions are
    /// compared, not end tangents. Angles up to 12° (about 0.209 rad) count as smooth, and both
    /// curves are then sampled into coords. A sharper angle flushes coords into one Hermite spline,
    /// or into the original curves from segmentStart to i if the fit fails.
    /// </summary>
    public static CurveLoop ResampleSharpTransitions(CurveLoop PrimaryLoop)
    {
        var closedList = new List<Curve>();
        var coords = new List<XYZ>();

        var list = PrimaryLoop.ToList();
        closedList.Add(list.First());
        var segmentStart = 1;
        for (var i = 1; i < list.Count; i++)
        {
            var normal1 = list[i].Tessellate().ToList();
            var normal2 = list[i == list.Count - 1 ? 0 : i + 1].Tessellate().ToList();
            var normal1Vec = (normal1[1] - normal1[0]).Normalize();
            var normal2Vec = (normal2[1] - normal2[0]).Normalize();
            var angle = normal1Vec.AngleTo(normal2Vec);

            if (angle <= 12.0 * Math.PI / 180)
            {
                var dupe = 0.1;
                // Evaluate is called with normalized false, so u is a raw parameter running 0,
                // 0.1, 0.2 and onward while it stays at or below 1.0. If evaluation throws, the
                // curve's tessellated points are added in place of that sample.
                for (var u = 0.0; u <= 1.0; u += dupe)
                {
                    try
                    {
                        var q = list[i].Evaluate(u, false);
                        coords.Add(q);
                    }
                    catch
                    {
                        coords.AddRange(normal1);
                    }
                }
                for (var u = 0.0; u <= 1.0; u += dupe)
                {
                    try
                    {
                        var q = list[i == list.Count - 1 ? 0 : i + 1].Evaluate(u, false);
                        coords.Add(q);
                    }
                    catch
                    {
                        coords.AddRange(normal2);
                    }
                }
            }
            else
            {
                if (coords.Count > 0)
                {
                    // Repeated samples, such as the shared end of adjacent curves, collapse here
                    // before the spline fit.
                    coords = DeduplicatePoints(coords);
                    try
                    {
                        var firstSplineApprox = HermiteSpline.Create(coords, false);
                        closedList.Add(firstSplineApprox);
                    }
                    catch
                    {
                        var currentCurve = list.GetRange(segmentStart, i - segmentStart + 1);
                        closedList.AddRange(currentCurve);
                    }
                }
                else
                    closedList.Add(list[i]);
                // The next smooth run begins after the current curve.
                segmentStart = i + 1;
            }

        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Removes repeated points by comparing text keys with each coordinate formatted to three
    /// decimals, keeping the first occurrence in input order. The returned points are built from
    /// the rounded keys, not the originals, and repeats are removed anywhere in the list. Example:
    /// (1.23449, 2, 0) and (1.2341, 2, 0) both give 1.234/2.000/0.000 and yield one point (1.234,
    /// 2, 0).
    /// </summary>
    public static List<XYZ> DeduplicatePoints(List<XYZ> pts)
    {
        List<string> source = (from a in pts.AsParallel<XYZ>().AsOrdered()
                               select string.Format("{0:0.000}--#^^#--{1:0.000}--#^^#--{2:0.000}", a.X, a.Y, a.Z)).ToList<string>();
        // String.Format uses the current culture, which may write a comma as the decimal mark.
        // Replacing commas with periods lets the invariant-culture parse below read the values,
        // and the format has no group separator, so no other commas appear.
        source = (from a in source.Distinct<string>()
                  select a.Replace(",", ".")).ToList<string>();
        List<XYZ> list = new List<XYZ>();
        foreach (string text in source)
        {
            List<string> list2 = text.Split(new string[]
            {
                "--#^^#--"
            }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            double x = double.Parse(list2[0], CultureInfo.InvariantCulture);
            double y = double.Parse(list2[1], CultureInfo.InvariantCulture);
            double z = double.Parse(list2[2], CultureInfo.InvariantCulture);
            XYZ xyz = new XYZ(x, y, z);
            list.Add(xyz);
        }
        return list;
    }

    /// <summary>
    /// Follows the same steps as SimplifyCurveLoop, with differences. A null loop or one with fewer
    /// than three curves returns null. Start and end points are both collected, the tolerance is
    /// about 0.00328 instead of 0.1, and fewer than three surviving points return the input.
    /// </summary>
    public static CurveLoop SimplifyLoopDouglasPeucker(CurveLoop PrimaryLoop)
    {
        if (PrimaryLoop == null) return null;
        if (PrimaryLoop.Count() < 3) return null;

        var z = PrimaryLoop.First().GetEndPoint(0).Z;
        double tolerance = 0.0032808398950131233;
        bool simplify = false;
        var list = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
        list.AddRange(PrimaryLoop.Select(q => q.GetEndPoint(1)).ToList());
        list = DeduplicatePoints(list);

        System.Collections.Generic.List<System.Windows.Point> tPoints = list.Select(q => new System.Windows.Point(q.X, q.Y)).ToList();

        list = SimplificationHelpers.Simplify(tPoints, (x, y) => x.Equals(y), x => x.X, x => x.Y, tolerance, simplify)
            .Select(q => new XYZ(q.X, q.Y, z)).ToList();

        for (var index = 0; index < list.Count;)
        {
            int endIndex = index.Equals(list.Count - 1) ? 0 : index + 1;
            double distance = list[index].DistanceTo(list[endIndex]);

            if (distance >= RevitContext.Tolerance)
                index++;
            else
                list.RemoveAt(endIndex);
        }
        if (list.Count < 3)
        {
            return PrimaryLoop;
        }

        var result = new CurveLoop();
        for (var i = 0; i < list.Count; i++)
        {
            var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
            Curve currentCurve = Line.CreateBound(list[i], list[endI]);
            result.Append(currentCurve);
        }
        if (!result.IsOpen())
        {
            PrimaryLoop = result;
        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Moves the vertices onto Clipper's integer grid: with precision 5 the scale is 10^6, so X =
    /// 1.25 becomes 1250000. Clipper.SimplifyPolygon with positive fill splits the ring into simple
    /// polygons. These are scaled back and flattened to the first vertex's Z.
    /// </summary>
    public static CurveLoop SimplifyWithClipper(CurveLoop PrimaryLoop)
    {
        if (PrimaryLoop == null) return null;
        if (PrimaryLoop.Count() < 3) return null;

        var z = PrimaryLoop.First().GetEndPoint(0).Z;
        var precision = 5;
        var scale = (long)Math.Pow(10, precision + 1);
        var points = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
        points.AddRange(PrimaryLoop.Select(q => q.GetEndPoint(1)).ToList());
        points = DeduplicatePoints(points);

        var subject = new List<IntPoint>();
        foreach (var point in points)
        {
            var pointX = (long)(Math.Round(point.X, precision) * scale);
            var pointY = (long)(Math.Round(point.Y, precision) * scale);
            subject.Add(new IntPoint(pointX, pointY));
        }
        var polygon = new List<IntPoint>(subject.Count);
        polygon.AddRange(subject);

        var polygons = Clipper.SimplifyPolygon(polygon, PolyFillType.pftPositive);
        // Each returned polygon that rebuilds into a closed loop replaces PrimaryLoop, so with
        // several polygons the last closed one is returned. A polygon left with fewer than three
        // points returns immediately with whatever PrimaryLoop holds then. If Clipper returns
        // nothing, the input comes back.
        foreach (var simplified in polygons)
        {
            var list = new List<XYZ>();
            for (var i = 0; i < simplified.Count; i++)
            {
                var pointX = (double)simplified[i].X / scale;
                var pointY = (double)simplified[i].Y / scale;
                list.Add(new XYZ(pointX, pointY, z));
            }

            for (var index = 0; index < list.Count;)
            {
                int endIndex = index.Equals(list.Count - 1) ? 0 : index + 1;
                double distance = list[index].DistanceTo(list[endIndex]);

                if (distance >= RevitContext.Tolerance)
                    index++;
                else
                    list.RemoveAt(endIndex);
            }
            if (list.Count < 3)
            {
                return PrimaryLoop;
            }

            var result = new CurveLoop();
            for (var i = 0; i < list.Count; i++)
            {
                var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
                Curve currentCurve = Line.CreateBound(list[i], list[endI]);
                result.Append(currentCurve);
            }
            if (!result.IsOpen())
            {
                PrimaryLoop = result;
            }
        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Uses the same integer round trip with precision 4 (scale 10^5) but calls
    /// Clipper.CleanPolygon, which drops duplicate, near-duplicate and near-collinear vertices. Its
    /// distance 0.1 is in grid units, which is 0.000001 in model units. Null is returned only for a
    /// null or empty loop, and the point count is not checked before rebuilding.
    /// </summary>
    public static CurveLoop CleanWithClipper(CurveLoop PrimaryLoop)
    {
        if (PrimaryLoop == null) return null;
        if (PrimaryLoop.Count().Equals(0)) return null;

        var z = PrimaryLoop.First().GetEndPoint(0).Z;
        var precision = 4;
        var scale = (long)Math.Pow(10, precision + 1);
        var points = PrimaryLoop.Select(q => q.GetEndPoint(0)).ToList();
        points.AddRange(PrimaryLoop.Select(q => q.GetEndPoint(1)).ToList());
        points = DeduplicatePoints(points);

        var subject = new List<IntPoint>();
        foreach (var point in points)
        {
            var pointX = (long)(Math.Round(point.X, precision) * scale);
            var pointY = (long)(Math.Round(point.Y, precision) * scale);
            subject.Add(new IntPoint(pointX, pointY));
        }
        var polygon = new List<IntPoint>(subject.Count);
        polygon.AddRange(subject);

        var cleaned = Clipper.CleanPolygon(polygon, 0.1);
        var list = new List<XYZ>();
        for (var i = 0; i < cleaned.Count; i++)
        {
            var pointX = (double)cleaned[i].X / scale;
            var pointY = (double)cleaned[i].Y / scale;
            list.Add(new XYZ(pointX, pointY, z));
        }

        for (var index = 0; index < list.Count;)
        {
            int endIndex = index.Equals(list.Count - 1) ? 0 : index + 1;
            double distance = list[index].DistanceTo(list[endIndex]);

            if (distance >= RevitContext.Tolerance)
                index++;
            else
                list.RemoveAt(endIndex);
        }

        var result = new CurveLoop();
        for (var i = 0; i < list.Count; i++)
        {
            var endI = i.Equals(list.Count - 1) ? 0 : i + 1;
            Curve currentCurve = Line.CreateBound(list[i], list[endI]);
            result.Append(currentCurve);
        }
        if (!result.IsOpen())
        {
            PrimaryLoop = result;
        }
        return PrimaryLoop;
    }

    /// <summary>
    /// Flattens a Clipper PolyNode tree depth-first, parent before children, into (contour, isHole)
    /// pairs. Nodes with an empty contour, such as a PolyTree root, add nothing, but their children
    /// are still visited.
    /// </summary>
    public static void CollectPolyNodes(PolyNode polynode, ref List<(List<IntPoint> coords, bool isHole)> polylist)
    {
        if (polynode.Contour.Count > 0)
        {
            polylist.Add((polynode.Contour, polynode.IsHole));
        }
        if (polynode.Childs.Count > 0)
        {
            foreach (PolyNode child in polynode.Childs)
            {
                CollectPolyNodes(child, ref polylist);
            }
        }
    }

    /// <summary>
    /// Makes the loop counterclockwise around the Z axis.
    /// </summary>
    public static CurveLoop EnsureCounterclockwise(CurveLoop PrimaryLoop)
    {
        // If ReverseLoop cannot build the reversed loop it returns the input, so the result can
        // still be clockwise.
        bool num = !PrimaryLoop.IsCounterclockwise(XYZ.BasisZ);
        if (num)
        {
            PrimaryLoop = ReverseLoop(PrimaryLoop);
        }
        CurveLoop result = PrimaryLoop;
        return result;
    }

    public static double ComputeLoopArea(CurveLoop CurveLoopInputCount)
    {
        // Area comes from ExporterIFCUtils.ComputeAreaOfCurveLoops applied to a one-element list.
        double num = ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { CurveLoopInputCount });

        double result = num;
        return result;
    }

    /// <summary>
    /// Returns the loop in reversed order, or the original loop if it cannot be reversed.
    /// </summary>
    public static CurveLoop ReverseLoop(CurveLoop CurveLoopArea)
    {
        CurveLoop curveLoopReversed = null;
        try
        {
            // Reversing both the curve order and each curve's direction keeps the chain
            // contiguous: A→B, B→C becomes C→B, B→A. If CurveLoop.Create throws, the exception is
            // swallowed and the input loop is returned.
            var curves = CurveLoopArea.Reverse().Select(q => q.CreateReversed()).ToList();
            curveLoopReversed = CurveLoop.Create(curves);
        }
        catch
        {

        }
        var result = curveLoopReversed != null ? curveLoopReversed : CurveLoopArea;
        return result;
    }

    public static CurveLoop OffsetCurveLoopStub(CurveLoop PrimaryLoop, double offsetAmount)
    {
        return null;

    }

}
