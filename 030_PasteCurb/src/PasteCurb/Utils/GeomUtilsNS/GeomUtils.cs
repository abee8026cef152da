/*
 * Provides static geometry helpers over the Revit API: drawing curves as DirectShape elements,
 * chaining loose curves into connected loops, merging tangent runs, splitting and trimming curves
 * where they touch, collecting edge curves from faces, solids, meshes, polylines and instances,
 * and ordering nested loops by containment. The methods share no state and are meant to be chained
 * by callers, for example CollectCurveList, then SplitIntersectingLines and RemoveInnerLines, then
 * SortByLoops and SimplifyCurveList, then ReorderByNesting. Most comparisons use fixed distance
 * tolerances in Revit internal units, such as 0.00001 for coincident points, 0.03 for projection
 * distance and 0.001 for matching tessellations. Curved pieces that are merged or split are
 * rebuilt as HermiteSpline curves through tessellated points, so the results approximate the
 * input.
 */
using PasteCurb.Common;
using PasteCurb.Common.Comparers.RTreeXYZComparerNS;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.EdgeCollectorNS;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Utils.GeomUtilsNS;

public static class GeomUtils
{
    /// <summary>
    /// Creates one DirectShape per curve rather than one shape for the whole list, so each curve
    /// becomes its own element; like any Revit element creation this must run inside an open
    /// transaction.
    /// </summary>
    public static void DrawLinesDirectShapes(Document doc, List<Curve> curveList)
    {
        foreach (Curve curve in curveList)
        {
            WireframeBuilder wireframeBuilder = new();
            // Fixed built-in category id that every DirectShape made in this class is assigned to.
            var categoryId = new ElementId(-2000150L);
            wireframeBuilder.AddCurve(curve);
            DirectShape ds = DirectShape.CreateElement(doc, categoryId);
            ds.SetShape(wireframeBuilder);
        }
    }

    public static void DrawLinesDirectShapes(Document doc, Curve curve)
    {
        DrawLinesDirectShapes(doc, new List<Curve> { curve });
    }

    /// <summary>
    /// Returns null for a null curve instead of creating an empty shape; otherwise the single curve
    /// becomes a wireframe DirectShape.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, Curve curve)
    {
        if (curve == null)
        {
            return null;
        }
        WireframeBuilder wireframeBuilder = new();
        var categoryId = new ElementId(-2000150L);
        wireframeBuilder.AddCurve(curve);
        DirectShape ds = DirectShape.CreateElement(doc, categoryId);
        ds.SetShape(wireframeBuilder);
        return ds;
    }

    /// <summary>
    /// Passes the object straight to SetShape as a one-item list, so it accepts any geometry type
    /// that DirectShape itself accepts; there is no null check here.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, GeometryObject geometryObject)
    {
        var categoryId = new ElementId(-2000150L);
        DirectShape ds = DirectShape.CreateElement(doc, categoryId);
        ds.SetShape(new List<GeometryObject> { geometryObject });

        return ds;
    }

    /// <summary>
    /// Puts all curves into one wireframe so a single element is created; an empty list returns
    /// null, and a null list throws on Any.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, List<Curve> curveList)
    {
        if (!curveList.Any())
        {
            return null;
        }
        WireframeBuilder wireframeBuilder = new();
        var categoryId = new ElementId(-2000150L);
        curveList.ForEach(l => wireframeBuilder.AddCurve(l));
        DirectShape ds = DirectShape.CreateElement(doc, categoryId);
        ds.SetShape(wireframeBuilder);

        return ds;
    }


    /// <summary>
    /// Chains curves end to start into loops and uses an R-tree so each step only tests curves
    /// whose padded boxes meet the current one. The list must hold at least one curve, since it
    /// starts from index 0. A curve joined end to end is reversed before it is stored, so every
    /// stored loop runs head to tail, while passed keeps the original object so the count check
    /// against curveList still works. The last loop is added after the while ends, because the loop
    /// exits as soon as every curve is used.
    /// </summary>
    public static List<List<Curve>> SortByLoops(List<Curve> curveList)
    {
        var curvesRtree = BuildRTree(curveList);
        var passed = new HashSet<Curve>();
        var firstCurve = curveList[0];
        passed.Add(firstCurve);
        var curList = new List<Curve>();
        curList.Add(firstCurve);
        var loopsList = new List<List<Curve>>();
        while (passed.Count != curveList.Count)
        {
            var rectangle = BuildRectangle(firstCurve);
            // Intersects alone would miss curves whose box lies wholly inside or around the query
            // box, so Contains results are merged in.
            var filteredByRTree = curvesRtree.Intersects(rectangle)
                .Union(curvesRtree.Contains(rectangle));

            // First tries a curve whose start sits on the current end, which continues the loop
            // without reversing.
            var nextCurve = filteredByRTree
                        .ToList()
                        .FirstOrDefault(c =>
                            !passed.Contains(c) &&
                            c.GetEndPoint(0).IsAlmostEqualTo(firstCurve.GetEndPoint(1)));

            if (nextCurve != null)
            {
                passed.Add(nextCurve);
                curList.Add(nextCurve);
                firstCurve = nextCurve;
                continue;
            }
            // Falls back to a curve whose end touches the current end; its reversed copy becomes
            // the new current curve, so the next search starts from that curve's original start
            // point.
            var nextCurveRev = filteredByRTree
                .ToList()
                .FirstOrDefault(c =>
                    !passed.Contains(c) &&
                    c.GetEndPoint(1).IsAlmostEqualTo(firstCurve.GetEndPoint(1)));

            if (nextCurveRev != null)
            {
                passed.Add(nextCurveRev);
                curList.Add(nextCurveRev.CreateReversed());
                firstCurve = nextCurveRev.CreateReversed();
                continue;
            }

            // No neighbour found means the loop is finished, so a copy is stored before curList is
            // cleared and reused for the next loop, seeded with the first unused curve in input
            // order.
            loopsList.Add(new List<Curve>(curList));
            curList.Clear();
            firstCurve = curveList.FirstOrDefault(p => !passed.Contains(p));

            if (firstCurve == null) continue;
            curList.Add(firstCurve);
            passed.Add(firstCurve);
        }

        loopsList.Add(curList);

        return loopsList;
    }

    /// <summary>
    /// Indexes each curve under its padded bounding box so SortByLoops can find neighbours without
    /// testing every pair.
    /// </summary>
    private static RTree<Curve> BuildRTree(List<Curve> curveList)
    {
        RTree<Curve> rtree = new RTree<Curve>();
        foreach (var curve in curveList)
        {
            Rectangle rectangle = BuildRectangle(curve);
            rtree.Add(rectangle, curve);
        }

        return rtree;
    }

    /// <summary>
    /// Bounding box of the tessellated points, widened by 0.1 on every side and cast to float for
    /// the R-tree. The padding lets curves whose ends only touch still overlap: two lines meeting
    /// at (1,0,0) get boxes spanning x up to 1.1 and from 0.9, which overlap.
    /// </summary>
    private static Rectangle BuildRectangle(Curve curve)
    {
        var tessellatePoints = curve.Tessellate();
        var xMin = (float)(tessellatePoints.Min(x => x.X) - 0.1);
        var xMax = (float)(tessellatePoints.Max(x => x.X) + 0.1);
        var yMin = (float)(tessellatePoints.Min(x => x.Y) - 0.1);
        var yMax = (float)(tessellatePoints.Max(x => x.Y) + 0.1);
        var zMin = (float)(tessellatePoints.Min(x => x.Z) - 0.1);
        var zMax = (float)(tessellatePoints.Max(x => x.Z) + 0.1);
        return new Rectangle(xMin, yMin, xMax, yMax, zMin, zMax);
    }

    /// <summary>
    /// Chains curves into loops without reversing any curve, growing each chain at both ends: it
    /// appends a curve starting at the chain's last end, otherwise it prepends a curve ending at
    /// the chain's first start. Empty input gives an empty list. The while ends when no unused
    /// curve is left to seed a new chain; unlike SortByLoops, each loop is added when it closes, so
    /// no empty loop is added at the end.
    /// </summary>
    public static List<List<Curve>> SortByLoops2(IList<Curve> curveList)
    {
        var loops = new List<List<Curve>>();

        if (curveList.Any() == false)
        {
            return loops;
        }

        var passed = new List<Curve>();

        List<Curve> currList;
        currList = new List<Curve>();
        var firstCurve = curveList.First();
        currList.Add(firstCurve);
        passed.Add(firstCurve);

        while (firstCurve != null)
        {
            Curve? nextCurveRev;

            var elementStart = currList.Last().GetEndPoint(1);

            // Except is recomputed on every step, so each search costs a pass over the whole
            // input; Except also yields distinct items, so a curve object listed twice is treated
            // as one.
            var nextCurve = curveList
                    .Except(passed)
                    .FirstOrDefault(c => c.GetEndPoint(0).IsAlmostEqualTo(elementStart));

            if (nextCurve != null)
            {
                passed.Add(nextCurve);
                currList.Add(nextCurve);
                continue;
            }

            var firstCurveEnd = currList.First().GetEndPoint(0);

            nextCurveRev = curveList
                    .Except(passed)
                    .FirstOrDefault(c => c.GetEndPoint(1).IsAlmostEqualTo(firstCurveEnd));

            if (nextCurveRev != null)
            {
                passed.Add(nextCurveRev);
                // Builds a new list with the found curve in front, which keeps the chain ordered
                // from its first start to its last end.
                currList = new List<Curve> { nextCurveRev }.Concat(currList).ToList();
                continue;
            }

            loops.Add(currList);

            currList = new List<Curve>();

            firstCurve = curveList.Except(passed).FirstOrDefault();

            if (firstCurve == null)
            {
                continue;
            }

            currList.Add(firstCurve);
            passed.Add(firstCurve);
        }

        return loops;
    }

    /// <summary>
    /// Groups consecutive curves of a closed sequence wherever the joint between them is tangent
    /// and both sides are lines or both are non-lines, then merges each group into one curve with
    /// UniteCurves. The last curve is compared with the first, so a run that wraps past the end is
    /// joined to the first group. Example with A, B, C, D where only B to C and D to A are smooth:
    /// the groups become [A], then [B, C], then D is the last curve and joins A, giving [D, A] and
    /// [B, C]. If every joint is smooth, the whole list forms one group; an empty list returns an
    /// empty result.
    /// </summary>
    public static List<Curve> SimplifyCurveList(List<Curve> iniList)
    {
        List<List<Curve>> listOfLists = new List<List<Curve>>();

        var curveList = new List<Curve>(iniList);
        List<Curve> tempCurveList = new List<Curve>();
        for (int i = 0; i <= curveList.Count - 1; i++)
        {
            // Wraps to index 0 for the last curve so the joint that closes the loop is checked
            // too.
            var nextIndex = i == curveList.Count - 1 ? 0 : i + 1;
            var curve = curveList[i];
            var nextCurve = curveList[nextIndex];
            var result = AreEndsTangentAndTypeSame(curve, nextCurve);
            tempCurveList.Add(curve);

            // A break in smoothness ends the current group; a copy is stored because tempCurveList
            // is cleared and reused.
            if (result == false)
            {
                listOfLists.Add(new List<Curve>(tempCurveList));
                tempCurveList.Clear();
                continue;
            }

            // Only the last curve, when it joins the first smoothly, needs the merge below; any
            // other smooth joint just keeps collecting.
            if (i != curveList.Count - 1) continue;

            if (listOfLists.Any() == false)
            {
                listOfLists.Add(new List<Curve>(tempCurveList));
            }
            else
            {
                // Puts the trailing run before the first group's curves so the merged group keeps
                // loop order, then rewrites the first group in place.
                tempCurveList.AddRange(listOfLists.First());
                listOfLists.First().Clear();
                listOfLists.First().AddRange(new List<Curve>(tempCurveList));
            }
        }

        var listCurve = listOfLists.Select(UniteCurves).ToList();
        return listCurve;
    }

    /// <summary>
    /// Same grouping as SimplifyCurveList, but for highlighted curves: the tangent test reads each
    /// item's Curve, and each group becomes a loop part through MakeLoopPart instead of being
    /// merged into one curve.
    /// </summary>
    public static IList<HighlightedLoopPart> SimplifyCurveList2(IList<HighlightedCurve> iniList)
    {
        List<List<HighlightedCurve>> listOfLists = new List<List<HighlightedCurve>>();

        var curveList = new List<HighlightedCurve>(iniList);
        List<HighlightedCurve> tempCurveList = new List<HighlightedCurve>();
        for (int i = 0; i <= curveList.Count - 1; i++)
        {
            var nextIndex = i == curveList.Count - 1 ? 0 : i + 1;
            var curve = curveList[i];
            var nextCurve = curveList[nextIndex];
            var result = AreEndsTangentAndTypeSame(curve.Curve, nextCurve.Curve);
            tempCurveList.Add(curve);

            if (result == false)
            {
                listOfLists.Add(new List<HighlightedCurve>(tempCurveList));
                tempCurveList.Clear();
                continue;
            }

            if (i != curveList.Count - 1) continue;

            if (listOfLists.Any() == false)
            {
                listOfLists.Add(new List<HighlightedCurve>(tempCurveList));
            }
            else
            {
                tempCurveList.AddRange(listOfLists.First());
                listOfLists.First().Clear();
                listOfLists.First().AddRange(new List<HighlightedCurve>(tempCurveList));
            }
        }

        return listOfLists.Select(c => c.MakeLoopPart()).ToList();
    }

    /// <summary>
    /// Merges a connected run of curves into one spline through their tessellated points. An empty
    /// list returns null and a single curve is returned unchanged. Each curve's last point is
    /// dropped, except for the final curve, because it repeats the next curve's first point; for
    /// two curves with points [a, b, c] and [c, d, e], the spline passes through a, b, c, d, e.
    /// </summary>
    public static Curve UniteCurves(List<Curve> curveList)
    {
        if (!curveList.Any())
        {
            return null;
        }

        if (curveList.Count == 1)
        {
            return curveList.First();
        }

        var xyzs = new List<XYZ>();

        foreach (var curve in curveList)
        {
            var tessellateCurve = TesselteCurve(curve);
            xyzs.AddRange(tessellateCurve.GetRange(0, tessellateCurve.Count - 1));
            // IndexOf finds the first equal item, so only the final position in the list receives
            // its closing point.
            if (curveList.IndexOf(curve) != curveList.Count - 1) continue;
            xyzs.Add(tessellateCurve.Last());
        }

        return HermiteSpline.Create(xyzs, false);
    }

    /// <summary>
    /// Treats the joint as smooth when both curves are lines or both are non-lines and their
    /// directions in plan, taken at the end of the first curve and at the start of the second,
    /// agree within 0.2. Height change is ignored because both tangents are flattened to Z = 0, so
    /// a ramp that only bends vertically still counts as smooth.
    /// </summary>
    public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
    {
        if (currentCurve is Line &&
            nextCurve is not Line)
        {
            return false;
        }
        if (currentCurve is not Line &&
            nextCurve is Line)
        {
            return false;
        }
        XYZ curTangent = currentCurve.GetFlatTangentAtEnd(1);
        XYZ nextTangent = nextCurve.GetFlatTangentAtEnd(0);

        return curTangent.IsAlmostEqualTo(nextTangent, 0.2);
    }

    /// <summary>
    /// Takes the first derivative (BasisX) at the chosen end's raw parameter, drops Z and
    /// normalizes, giving a unit direction in the XY plane; 0 selects the start and 1 the end.
    /// </summary>
    public static XYZ GetFlatTangentAtEnd(this Curve curve, int end)
    {
        var basis = curve.ComputeDerivatives(curve.GetEndParameter(end), false).BasisX;
        var flatTangent = new XYZ(basis.X, basis.Y, 0).Normalize();
        return flatTangent;
    }

    /// <summary>
    /// Returns Revit's own tessellation unless HasArcs reports true for the curve and it is at
    /// least minLength long. In that case points are laid along the straight chord from start to
    /// end every minLength, and the true end point is added last. Example: length 0.01 with the
    /// default 0.0032 gives toBreak 3, so the points are at 0, 0.0032 and 0.0064 from the start,
    /// followed by the end. The dense points give FindPointInsertIndex many short segments to
    /// choose from.
    /// </summary>
    public static List<XYZ> TesselteCurve(Curve curve, double minLength = 0.0032)
    {
        if (!HasArcs(curve))
        {
            return curve.Tessellate().ToList();
        }

        if (curve.Length < minLength)
        {
            return curve.Tessellate().ToList();
        }

        var toBreak = (int)(curve.Length / minLength);
        var lastCurve = new List<XYZ>();

        var startPoint = curve.GetEndPoint(0);
        var lineFit = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        for (var i = 0; i < toBreak; i++)
        {
            lastCurve.Add(startPoint + lineFit * i * minLength);
        }

        lastCurve.Add(curve.GetEndPoint(1));

        return lastCurve;
    }

    /// <summary>
    /// Returns true for a Line, false for an Arc, and false when the two ends are within 0.00001 of
    /// each other. For other curves it returns true only if every tessellated point lies on the
    /// unbounded line through the two ends, that is, when the curve is straight.
    /// </summary>
    private static bool HasArcs(Curve curve)
    {
        if (curve is Line)
        {
            return true;
        }

        if (curve is Arc)
        {
            return false;
        }

        if (curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < .00001)
        {
            return false;
        }

        var startPoint = curve.GetEndPoint(0);
        var endPoint = curve.GetEndPoint(1);
        var line = Line.CreateUnbound(startPoint, endPoint - startPoint);
        var tessellatedPoints = curve.Tessellate().ToList();
        var isSameResult = tessellatedPoints.Count(p => line.IsPointOnLine(p));

        return isSameResult == tessellatedPoints.Count;
    }

    /// <summary>
    /// Adds up curve lengths; an empty list gives 0.
    /// </summary>
    public static double CurveListLength(List<Curve> curveList)
    {
        return curveList.Sum(c => c.Length);
    }

    /// <summary>
    /// Removes curves that lie along another curve, meaning both ends and the middle point of one
    /// are on the other, until no such pair remains. After each removal the scan starts over from
    /// the beginning, because indexes shift once the list is rebuilt. For two identical curves the
    /// later one is removed, since the first test checks whether curve j lies on curve i. Except
    /// rebuilds the list as distinct items, so repeated entries of one object also collapse.
    /// </summary>
    public static List<Curve> RemoveInnerLines(List<Curve> startList)
    {
        var curveList = new List<Curve>(startList);
        var listWasChanged = true;
        while (listWasChanged)
        {
            listWasChanged = false;
            for (int i = 0; i < curveList.Count - 1; i++)
            {
                var brk = false;
                for (int j = i + 1; j < curveList.Count; j++)
                {
                    var curve1 = curveList[i];
                    var curve2 = curveList[j];
                    if (IsCurveInside(curve1, curve2))
                    {
                        curveList = curveList.Except(new List<Curve>() { curve2 }).ToList();
                        listWasChanged = true;
                        brk = true;
                        break;
                    }
                    else if (IsCurveInside(curve2, curve1))
                    {
                        curveList = curveList.Except(new List<Curve>() { curve1 }).ToList();
                        listWasChanged = true;
                        brk = true;
                        break;
                    }
                }
                if (brk)
                {
                    break;
                }
            }
        }
        return curveList;
    }

    /// <summary>
    /// Tests whether secondCurve lies on firstCurve by checking its two end points and a middle
    /// point with IsPointOnCurve; the middle point stops two curves that share both ends but bend
    /// differently from matching.
    /// </summary>
    private static bool IsCurveInside(Curve firstCurve, Curve secondCurve)
    {
        var firstP = secondCurve.GetEndPoint(0);
        var secondP = secondCurve.GetEndPoint(1);
        var middleP = GetMiddlePointOfCurve(secondCurve);
        return IsPointOnCurve(firstCurve, firstP)
            && IsPointOnCurve(firstCurve, secondP)
            && IsPointOnCurve(firstCurve, middleP);
    }

    /// <summary>
    /// With more than two tessellated points the middle index is used (five points give index 2);
    /// with exactly two, the average of the two points is used, which is the midpoint of a straight
    /// piece.
    /// </summary>
    private static XYZ GetMiddlePointOfCurve(Curve curve)
    {
        var points = curve.Tessellate();
        if (points.Count > 2)
        {
            return points[points.Count / 2];
        }
        return (points[0] + points[1]) * 0.5;
    }

    /// <summary>
    /// Handles T-junctions: when exactly one end of one curve lies inside another curve, the other
    /// curve is replaced by the piece CreateCurveFirstLineSplitted keeps. After each replacement
    /// the scan restarts, because the list has changed. When each curve has an end inside the other
    /// and the first of the pair is known to edgeCollector, the roles are swapped so the second
    /// curve is the one cut.
    /// </summary>
    public static List<Curve> SplitIntersectingLines(List<Curve> startList, EdgeCollector edgeCollector)
    {
        var curveList = new List<Curve>(startList);
        var listWasChanged = true;

        while (listWasChanged)
        {
            var brk = false;
            listWasChanged = false;
            for (int i = 0; i < curveList.Count - 1; i++)
            {
                for (int j = i + 1; j < curveList.Count; j++)
                {
                    var curve1 = curveList[i];
                    var curve2 = curveList[j];

                    if (AreCurvesIntersect(curve1, curve2))
                    {
                        if (edgeCollector.IsCurvePresent(curve1) && AreCurvesIntersect(curve2, curve1))
                        {
                            curve1 = curveList[j];
                            curve2 = curveList[i];
                        }
                        // Only one piece of the cut curve is kept: the piece from its start to the
                        // touching point, or from that point to its end, depending on which end of
                        // the splitter touched it.
                        var curve = CreateCurveFirstLineSplitted(curve1, curve2);
                        curveList = curveList.Except(new List<Curve>() { curve1 }).ToList();
                        curveList.Add(curve);
                        listWasChanged = true;
                        brk = true;
                        break;
                    }
                }
                if (brk)
                {
                    break;
                }
            }

        }
        return curveList;
    }

    /// <summary>
    /// Cuts curveToSplit at whichever end of curveSplitter lies on it, checking the splitter's
    /// start first. If the splitter's start touches, the piece from the curve's start to that point
    /// (part 0) is kept; if only its end touches, the piece from that point to the curve's end
    /// (part 1) is kept. When neither touches, null is returned.
    /// </summary>
    private static Curve CreateCurveFirstLineSplitted(
        Curve curveToSplit,
        Curve curveSplitter)
    {
        var firstSplitterP = curveSplitter.GetEndPoint(0);
        var secondSplitterP = curveSplitter.GetEndPoint(1);
        if (IsPointOnCurve(curveToSplit, firstSplitterP))
        {
            return MakeSplit(curveToSplit, firstSplitterP, 0);
        }
        else if (IsPointOnCurve(curveToSplit, secondSplitterP))
        {
            return MakeSplit(curveToSplit, secondSplitterP, 1);
        }

        return null;
    }

    /// <summary>
    /// True when exactly one end of curveSplitter lies on curveToSplit. Curves that share an end
    /// point within 0.00001 never count, so loops already joined at their corners are not split
    /// again. Both ends lying on the curve means an overlap, which gives false.
    /// </summary>
    private static bool AreCurvesIntersect(Curve curveToSplit, Curve curveSplitter)
    {
        var firstSplitterP = curveSplitter.GetEndPoint(0);
        var secondSplitterP = curveSplitter.GetEndPoint(1);
        if (curveToSplit.GetEndPoint(0).DistanceTo(firstSplitterP) < .00001)
        {
            return false;
        }
        if (curveToSplit.GetEndPoint(1).DistanceTo(firstSplitterP) < .00001)
        {
            return false;
        }
        if (curveToSplit.GetEndPoint(0).DistanceTo(secondSplitterP) < .00001)
        {
            return false;
        }
        if (curveToSplit.GetEndPoint(1).DistanceTo(secondSplitterP) < .00001)
        {
            return false;
        }
        return IsPointOnCurve(curveToSplit, firstSplitterP) && IsPointOnCurve(curveToSplit, secondSplitterP) == false
            || IsPointOnCurve(curveToSplit, firstSplitterP) == false && IsPointOnCurve(curveToSplit, secondSplitterP);

    }

    /// <summary>
    /// A point is on the curve when its projection is no more than 0.03 away and it either
    /// coincides with an end within 0.00001 or projects more than 0.01 in parameter inside both
    /// ends. Points that project within 0.01 of an end parameter without touching the end are
    /// rejected. This keeps near-end touches from producing tiny split pieces.
    /// </summary>
    private static bool IsPointOnCurve(Curve curve, XYZ xyz)
    {
        // Despite the names, endParam holds the start parameter and startParam the end parameter;
        // the final comparison uses them that way.
        var endParam = curve.GetEndParameter(0);
        var startParam = curve.GetEndParameter(1);
        if (curve.Project(xyz).XYZPoint.DistanceTo(xyz) > .03)
        {
            return false;
        }
        var paramResult = curve.Project(xyz).Parameter;
        if (xyz.DistanceTo(curve.GetEndPoint(0)) < .00001)
        {
            return true;
        }
        if (xyz.DistanceTo(curve.GetEndPoint(1)) < .00001)
        {
            return true;
        }
        return paramResult - endParam > .01 && startParam - paramResult > .01;
    }

    /// <param name="part">Which part to return 0 - return from start to split, 1 - from split to end</param>
    public static Curve MakeSplit(Curve curve, XYZ splitPoint, int part)
    {
        // Lines are split exactly; other curves go through tessellation, nearest segment search
        // and a spline rebuilt from the chosen side.
        if (curve is Line curveLine)
        {
            return MakeSplit(curveLine, splitPoint, part);
        }

        var cvertex = TesselteCurve(curve);
        var ind = FindPointInsertIndex(cvertex, splitPoint);
        // When no usable segment was found the curve comes back unchanged rather than split.
        if (ind == int.MinValue)
        {
            return curve;
        }

        var spllitedPoints = DivideInPoints(cvertex, ind, splitPoint);
        return MakeCurve(spllitedPoints[part]);
    }

    /// <summary>
    /// A split point within 0.001 of an end gives the whole line for the side that covers it and
    /// null for the empty side. Otherwise the point must pass IsPointOnCurve, and the chosen part
    /// is rebuilt as a bound line from the original end to the split point.
    /// </summary>
    private static Curve MakeSplit(Line line, XYZ splitPoint, int part)
    {
        if (splitPoint.DistanceTo(line.GetEndPoint(0)) < .001)
        {
            if (part == 0)
            {
                return null;
            }
            if (part == 1)
            {
                return line;
            }
        }
        if (splitPoint.DistanceTo(line.GetEndPoint(1)) < .001)
        {
            if (part == 0)
            {
                return line;
            }
            if (part == 1)
            {
                return null;
            }
        }

        if (!IsPointOnCurve(line, splitPoint))
            return null;

        if (part == 0)
        {
            return Line.CreateBound(line.GetEndPoint(0), splitPoint);
        }

        return Line.CreateBound(splitPoint, line.GetEndPoint(1));
    }

    /// <summary>
    /// Finds the segment between points[i] and points[i + 1] that lies nearest to pInsert and
    /// returns i. A tie replaces the earlier match, so the later segment wins. Segments that
    /// Line.CreateBound refuses, such as ones with coincident points, are skipped by the empty
    /// catch. int.MinValue signals that no segment was usable.
    /// </summary>
    private static int FindPointInsertIndex(List<XYZ> points, XYZ pInsert)
    {
        var resultIndex = int.MinValue;
        double minDistance = double.MaxValue;
        for (int i = 0; i < points.Count - 1; i++)
        {
            try
            {
                double d = Line.CreateBound(points[i], points[i + 1]).Project(pInsert).Distance;
                if (d > minDistance)
                {
                    continue;
                }
                else
                {
                    minDistance = d;
                    resultIndex = i;
                }
            }
            catch
            { }
        }

        return resultIndex;
    }

    /// <summary>
    /// Splits the points at the segment after index and inserts pInsert on both sides. Example with
    /// five points and index 1: the first list is p0, p1, pInsert and the second is pInsert, p2,
    /// p3, p4. Both lists go through RTreeXYZComparer.Distinct, so a split point that repeats an
    /// existing vertex does not appear twice.
    /// </summary>
    private static List<List<XYZ>> DivideInPoints(List<XYZ> points, int index, XYZ pInsert)
    {
        List<List<XYZ>> dividedCurves = new List<List<XYZ>>();
        List<XYZ> xYZs1 = points.GetRange(0, index + 1);
        xYZs1.Add(pInsert);
        xYZs1 = RTreeXYZComparer.Distinct(xYZs1).ToList();
        dividedCurves.Add(xYZs1);
        List<XYZ> xYZs2 = new List<XYZ> { pInsert };
        xYZs2.AddRange(points.GetRange(index + 1, points.Count - 1 - (index + 1) + 1));
        xYZs2 = RTreeXYZComparer.Distinct(xYZs2).ToList();
        dividedCurves.Add(xYZs2);

        return dividedCurves;
    }

    /// <summary>
    /// Returns null when HermiteSpline.Create throws, for example on too few points, so callers of
    /// MakeSplit must allow a null curve.
    /// </summary>
    private static Curve MakeCurve(List<XYZ> points)
    {
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Gathers edge curves from any supported geometry object, using a separate branch for each
    /// type. Faces give the curves of all their edge loops. For solids this is done per face, so an
    /// edge shared by two faces appears once for each face. Geometry elements contribute only their
    /// solids. Anything not matched gives an empty list.
    /// </summary>
    public static List<Curve> CollectCurveList(GeometryObject geometryObject)
    {
        if (geometryObject is Autodesk.Revit.DB.Face face)
        {
            return face
                .GetEdgesAsCurveLoops()
                .Select(loop => loop.ToList())
                .SelectMany(_ => _)
                .ToList();
        }
        if (geometryObject is Solid solid)
        {
            return solid
                .Faces
                .Cast<Autodesk.Revit.DB.Face>()
                .SelectMany(face => face.GetEdgesAsCurveLoops())
                .Select(loop => loop.ToList())
                .SelectMany(_ => _)
                .ToList();
        }
        if (geometryObject is GeometryElement geometryElement)
        {
            return geometryElement
                .Where(g => g is Solid)
                .Cast<Solid>()
                .SelectMany(solid => solid.Faces.Cast<Autodesk.Revit.DB.Face>())
                .SelectMany(face => face.GetEdgesAsCurveLoops())
                .Select(loop => loop.ToList())
                .SelectMany(_ => _)
                .ToList();
        }
        // Every triangle edge becomes a line, so an edge shared by two triangles is added twice.
        // Triangles whose vertices coincide drop below three points after Distinct and are
        // skipped, and edges shorter than 0.01 are skipped as well.
        if (geometryObject is Mesh mesh)
        {
            var curveList = new List<Curve>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var trianglePoints = new List<int> { 0, 1, 2 }.Select(mesh.get_Triangle(i).get_Vertex).ToList();
                trianglePoints = RTreeXYZComparer.Distinct(trianglePoints).ToList();
                if (trianglePoints.Count == 3)
                {
                    for (int j = 0; j < trianglePoints.Count; j++)
                    {
                        var endIndex = j == trianglePoints.Count - 1
                            ? 0
                            : j + 1;

                        var firstTrianglePoint = trianglePoints[j];
                        var secondTrianglePoint = trianglePoints[endIndex];

                        if (firstTrianglePoint.DistanceTo(secondTrianglePoint) < 0.01)
                        {
                            continue;
                        }

                        var line = Line.CreateBound(firstTrianglePoint, secondTrianglePoint);
                        curveList.Add(line);
                    }
                }
            }
            return curveList;
        }
        if (geometryObject is Curve c)
        {
            return [c];
        }
        if (geometryObject is PolyLine polyLine)
        {
            var curveList = new List<Curve>();

            // Example with three coordinates where the second is 0.5 mm from the first: pairIndex
            // moves to 2, one line from coordinate 0 to 2 is added, and the loop ends.
            for (var i = 0; i < polyLine.NumberOfCoordinates - 1; i++)
            {
                var pairIndex = i + 1;
                var length = polyLine.GetCoordinate(pairIndex).DistanceTo(polyLine.GetCoordinate(i));

                // Points closer than 1 mm to point i are skipped by pairing i with a later
                // coordinate; if none is far enough, no line starts at i. The next line starts
                // where this one ends.
                while (length < UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters))
                {
                    pairIndex++;

                    if (pairIndex > polyLine.NumberOfCoordinates - 1)
                    {
                        pairIndex = -1;
                        break;
                    }

                    length = polyLine.GetCoordinate(pairIndex).DistanceTo(polyLine.GetCoordinate(i));
                }

                if (pairIndex == -1)
                {
                    continue;
                }
                curveList.Add(Line.CreateBound(polyLine.GetCoordinate(i), polyLine.GetCoordinate(pairIndex)));
                // The loop's own increment then sets i to pairIndex, so the next line starts at
                // this line's end.
                i = pairIndex - 1;
            }
            return curveList;
        }
        // Recurses into SymbolGeometry, so curves come in the symbol's own coordinates; no
        // instance transform is applied here.
        if (geometryObject is GeometryInstance geometryInstance)
        {
            return geometryInstance
                .SymbolGeometry
                .SelectMany(CollectCurveList)
                .ToList();
        }

        return [];
    }

    /// <summary>
    /// Two curves match when they have the same runtime type and their tessellations agree point by
    /// point within 0.001, in the same order or with the second reversed. A null input gives false.
    /// Curves of equal shape that tessellate to different point counts do not match.
    /// </summary>
    public static bool CompareCurves(Curve firstCurve, Curve secondCurve)
    {
        if (firstCurve == null || secondCurve == null)
        {
            return false;
        }
        if (firstCurve.GetType() != secondCurve.GetType())
        {
            return false;
        }

        var projectionOne = firstCurve.Tessellate().ToList();
        var projectionTwo = secondCurve.Tessellate().ToList();
        if (IsPointListsSame(projectionOne, projectionTwo))
        {
            return true;
        }
        else
        {
            projectionTwo.Reverse();
            return IsPointListsSame(projectionOne, projectionTwo);
        }
    }

    private static bool IsPointListsSame(List<XYZ> firstPoints, List<XYZ> secPoints)
    {
        if (firstPoints.Count != secPoints.Count)
        {
            return false;
        }

        for (int i = 0; i < firstPoints.Count; i++)
        {
            var firstP = firstPoints[i];
            var secP = secPoints[i];
            if (firstP.DistanceTo(secP) > .001)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Drops every tessellated point to Z = 0 and fits a spline through them, so even a flat line
    /// comes back as a HermiteSpline. Null is returned when the spline cannot be created.
    /// </summary>
    public static Curve FlatCurve(Curve curve)
    {
        try
        {
            var transformedXyZs = curve.Tessellate()
                .Select(xyZ => new XYZ(xyZ.X, xyZ.Y, 0)).ToList();
            var flatCurve = HermiteSpline.Create(transformedXyZs, false);
            return flatCurve;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns a new point with X and Y kept and Z replaced; the default elevation is 0.
    /// </summary>
    public static XYZ SetElevation(XYZ point, double elevation = 0)
    {
        return new XYZ(point.X, point.Y, elevation);
    }

    /// <summary>
    /// Turns each pair of neighbouring tessellation points into a line. The Select is deferred, so
    /// the lines are built only when the result is enumerated, and any CreateBound exception is
    /// raised then.
    /// </summary>
    public static IEnumerable<Line> SplitToLines(Curve curve)
    {
        var tessellatedPoints = curve
            .Tessellate()
            .ToList();
        var lines = tessellatedPoints
            .GetRange(0, tessellatedPoints.Count - 1)
            .Select((xyz, ind) => Line.CreateBound(xyz, tessellatedPoints[ind + 1]));
        return lines;
    }

    /// <summary>
    /// Peels loops from the outside in. In each round, the loops that lie inside no other remaining
    /// loop form one level, and that level is added to the result and removed from the bucket. Even
    /// levels are oriented counterclockwise and odd levels clockwise. Example: an outline A holding
    /// a hole B that holds an island C gives A counterclockwise, B clockwise, then C
    /// counterclockwise. If every remaining loop lies inside another, no level can be taken and a
    /// localized exception is thrown, which also stops the while from spinning.
    /// </summary>
    public static List<List<Curve>> ReorderByNesting(List<List<Curve>> curveLoops)
    {
        var result = new List<List<Curve>>();
        var currentIndex = 0;

        var bucket = new List<List<Curve>>(curveLoops);
        while (bucket.Any())
        {
            var outLoop = new List<List<Curve>>();
            for (int i = 0; i < bucket.Count; i++)
            {
                var curLoop = bucket[i];
                // IsInside(anotherLoop, curLoop) asks whether curLoop lies inside anotherLoop; the
                // index filter keeps a loop from being tested against itself.
                if (!bucket.Where((cv, ind) => ind != i)
                    .Any(anotherLoop => IsInside(anotherLoop, curLoop)))
                {
                    outLoop.Add(curLoop);
                }
            }

            if (outLoop.Any() == false)
            {
                throw new Exception(IoCContainer.MainResolve<IMultiLangService>().GetString(MultiLangKey.exceptCantAnalyseHostText));
            }

            var orientedLoops = outLoop.Select(ol => currentIndex % 2 == 0
                    ? OrderCounterClockwise(ol)
                    : OrderClockwise(ol));

            result.AddRange(orientedLoops.Select(loop => loop.ToList()).ToList());
            outLoop.ForEach(lp => bucket.Remove(lp));
            currentIndex++;
        }

        return result;
    }

    /// <summary>
    /// Flattens both loops and counts how many tessellated points of curveLoop2 fall inside
    /// curveLoop1; a tie counts as inside. For example, 5 inside and 5 outside gives true. Voting
    /// on points lets loops that share or touch boundary points still be classified. Curves whose
    /// flattening fails are left out of the boundary.
    /// </summary>
    public static bool IsInside(IList<Curve> curveLoop1, IList<Curve> curveLoop2)
    {
        var curveLoop2XyZs = curveLoop2
            .SelectMany(curve => curve.Tessellate())
            .Select(p => new XYZ(p.X, p.Y, 0))
            .ToList();

        var curveLoop1Flat = curveLoop1.Select(FlatCurve).Where(c => c != null).ToList();

        var insideResult = curveLoop2XyZs
            .Select(p => IsPointInsideBoundaries(p, curveLoop1Flat));
        var innerPointsCount = insideResult.Count(res => res);
        var restPointsCount = insideResult.Count(res => res == false);

        if (innerPointsCount >= restPointsCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ray test: a ray of length 1000 runs along +X, or along -X when reversed, and an odd count of
    /// distinct crossing points means the point is inside. Crossings further than 1000 away are not
    /// counted. Points that almost coincide are counted once, so a ray through a vertex shared by
    /// two boundary curves does not add two crossings.
    /// </summary>
    public static bool IsPointInsideBoundaries(XYZ point, List<Curve> boundaryList, bool reversed = false)
    {
        var ray = reversed
            ? Line.CreateBound(point, point + XYZ.BasisX.Negate() * 1000)
            : Line.CreateBound(point, point + XYZ.BasisX * 1000);
        var intersectingPointsList = new List<XYZ>();

        foreach (var boundary in boundaryList)
        {
            var intersect = GeometryLambdas.SolveBoundaryIntersection(ray, boundary);
            if (intersect.Any())
            {
                foreach (var xyZ in intersect)
                {
                    if (!intersectingPointsList.Any(xyZInner => xyZ.IsAlmostEqualTo(xyZInner)))
                    {
                        intersectingPointsList.Add(xyZ);
                    }
                }
            }
        }

        return intersectingPointsList.Count % 2 != 0;
    }

    /// <summary>
    /// If the loop already turns clockwise about +Z its curves are returned as they are. Otherwise
    /// every curve is reversed and the order is reversed too, so the loop stays connected head to
    /// tail.
    /// </summary>
    public static IEnumerable<Curve> OrderClockwise(IEnumerable<Curve> curveList)
    {
        var curveLoop = CurveLoop.Create(curveList.ToList());

        bool isClockwise = !curveLoop.IsCounterclockwise(XYZ.BasisZ);

        if (isClockwise)
        {
            return curveLoop.ToList();
        }
        return curveLoop.Select(curve => curve.CreateReversed()).Reverse();
    }

    /// <summary>
    /// Mirror of OrderClockwise: the loop is left unchanged when it already runs counterclockwise
    /// about +Z, otherwise it is reversed curve by curve and in order.
    /// </summary>
    public static IEnumerable<Curve> OrderCounterClockwise(IEnumerable<Curve> curveList)
    {
        var curveLoop = CurveLoop.Create(curveList.ToList());

        bool isCounterclockwise = curveLoop.IsCounterclockwise(XYZ.BasisZ);

        if (isCounterclockwise)
        {
            return curveLoop.ToList();
        }

        return curveLoop.Select(curve => curve.CreateReversed()).Reverse();
    }

    /// <summary>
    /// Return new curve loops where first element contains greater part of the curve that starts in StartEnd with length greater then minLength
    /// And second one with small part of the element
    /// </summary>
    public static IList<CurveLoop> SplitCurveLoop(CurveLoop curveLoop, double minLength)
    {
        // Expects at least one curve longer than twice minLength and uses the first one found. For
        // a line this is cut into thirds, and the first loop is the open chain from the second cut
        // point through the following curves, then the preceding curves, back to the first cut
        // point. The middle third forms the second loop on its own.
        var curves = curveLoop.ToList();
        var curveToSplit = curves.FirstOrDefault(c => c.Length > minLength * 2);
        var splitted = curveToSplit.SplitCurve();
        var index = curves.IndexOf(curveToSplit);
        var result = new List<Curve>();
        result.Add(splitted[2]);
        result.AddRange(curves.GetRange(index + 1, curves.Count - 1 - (index + 1) + 1));
        result.AddRange(curves.GetRange(0, index));
        result.Add(splitted[0]);
        return [CurveLoop.Create(result), CurveLoop.Create([splitted[1]])];

    }

    /// <summary>
    /// Only lines and arcs are split; any other curve type returns null.
    /// </summary>
    private static IList<Curve> SplitCurve(this Curve curve)
    {
        switch (curve)
        {
            case Line line:
                return line.SplitLine();
            case Arc arc:
                return arc.SplitArc();
        }
        return null;
    }

    /// <summary>
    /// Samples the start, five points at normalized parameters 0.1 to 0.5, and the end. Each of the
    /// three arcs is then built from one sample, the sample two further on as its other end, and
    /// the sample between as its interior point.
    /// </summary>
    private static IList<Curve> SplitArc(this Arc arc)
    {
        var points = new List<XYZ> { arc.GetEndPoint(0) };
        var divPoints = Enumerable.Range(1, 5).Select(i => 0.1 * i).Select(i => arc.Evaluate(i, true)).ToList();
        points.AddRange(divPoints);
        points.Add(arc.GetEndPoint(1));
        var list = Enumerable.Range(0, 3).Select(i => Arc.Create(points[i], points[i + 2], points[i + 1])).Cast<Curve>().ToList();
        return list;
    }

    /// <summary>
    /// Cuts the line into three equal lines; for a line of length 3 starting at the origin along X,
    /// the cut points are at 0, 1 and 2, and the end is at 3.
    /// </summary>
    private static IList<Curve> SplitLine(this Line line)
    {
        var length = line.Length / 3;
        var startPoint = line.GetEndPoint(0);
        var points = Enumerable.Range(0, 3).Select(i => startPoint + line.Direction.Multiply(i * length)).ToList();
        points.Add(line.GetEndPoint(1));
        var list = points
            .GetRange(0, points.Count - 1)
            .Select((xyz, ind) => Line.CreateBound(xyz, points[ind + 1])).Cast<Curve>().ToList();
        return list;
    }

    /// <summary>
    /// Builds one chain through the first curve without reversing anything. It walks forward from
    /// the first curve through curves whose start matches the current end, then backward through
    /// curves whose end matches the current start, and puts the backward part in front. Example:
    /// given B, C, A chained A to B to C, it returns A, B, C. Curves not connected to the first one
    /// are left out of the result, and empty input gives an empty list.
    /// </summary>
    public static IList<Curve> SortCurvesWithoutReversing(IList<Curve> curves)
    {
        if (!curves.Any())
        {
            return new List<Curve>();
        }
        var result = new List<Curve>();
        var first = curves.First();
        var rightPart = new List<Curve>();
        var tempCurve = first;
        while (tempCurve != null)
        {
            rightPart.Add(tempCurve);
            result.Add(tempCurve);
            var sp = tempCurve.GetEndPoint(1);
            tempCurve = curves.Except(result).FirstOrDefault(c => c.GetEndPoint(0).IsAlmostEqualTo(sp));
        }

        var leftPart = new List<Curve>();
        tempCurve = first;
        while (tempCurve != null)
        {
            leftPart.Add(tempCurve);
            var sp = tempCurve.GetEndPoint(0);
            tempCurve = curves.Except(result).FirstOrDefault(c => c.GetEndPoint(1).IsAlmostEqualTo(sp));
        }

        // The backward walk starts with the first curve, which already heads rightPart, so it is
        // removed before the backward part is reversed into head-to-tail order.
        leftPart = leftPart.Except(new List<Curve> { first }).ToList();
        leftPart.Reverse();
        return leftPart.Concat(rightPart).ToList();
    }

    /// <summary>
    /// Reads the element's geometry with default Options and keeps only its top-level PolyLine
    /// objects; polylines nested inside instances are not collected.
    /// </summary>
    public static IList<PolyLine> GetTopoBorders(Element topo)
    {
        return (from GeometryObject geometryObject in topo.get_Geometry(new Options())
                where geometryObject is PolyLine
                select geometryObject as PolyLine).ToList();
    }

    /// <summary>
    /// Returns the first top-level Mesh in the element's default geometry, or null when there is
    /// none.
    /// </summary>
    public static Mesh GetMesh(Element elem)
    {
        return elem.get_Geometry(new Options()).FirstOrDefault(g => g is Mesh) as Mesh;
    }
}
