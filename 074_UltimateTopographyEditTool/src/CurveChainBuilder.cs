/*
 * Splits curves into groups in two ways, both using an R-tree over curve bounds to find nearby
 * candidates. ChainMode.Order builds end-to-end chains: a chain grows at either end by a curve
 * whose endpoint meets the chain's free end and whose plan tangent continues it, and both
 * orientations of each candidate are tried. ChainMode.InverseOrder instead groups curves that
 * touch or cross, following those links transitively. Any other mode returns an empty list. Each
 * input curve goes into at most one group, because it leaves the working set once taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class CurveChainBuilder : ICurveOrderer {
    private readonly IRectangleIndexer _rectangleIndexer;
    private RTree<Curve> _rtree;

    public CurveChainBuilder(IRectangleIndexer rectangleIndexer) {
        _rectangleIndexer = rectangleIndexer;
    }
    public IList<List<Curve>> OrderCurves(IList<Curve> curves, ChainMode direct) {
        // ChainCurves rebuilds this tree itself, and end-to-end chaining rebuilds it from the
        // unassigned curves for each chain. Both modes receive the full set, so the tree
        // always covers every input curve.
        _rtree = GetTree(curves);
        switch (direct) {
            case ChainMode.Order:
                return GetDirectCurvesOrder(curves);
            case ChainMode.InverseOrder:
                // The IList overload is chosen here, and it leads to ChainCurves.
                return GetContiguousCurvesFromTop(curves);
        }

        return new List<List<Curve>>();
    }

    private RTree<Curve> GetTree(IList<Curve> curves) {
        var tree = new RTree<Curve>();
        foreach (var curve in curves) {
            var rectangle = GetRectangle(curve);
            tree.Add(rectangle, curve);
        }

        return tree;
    }

    private Rectangle GetRectangle(Curve lastOrDefault) {
        var tess = lastOrDefault.Tessellate();
        return _rectangleIndexer.ComputeBounds(tess);
    }

    private IList<List<Curve>> GetDirectCurvesOrder(IList<Curve> curves) {
        // The HashSet argument selects the end-to-end chaining overload below, not the IList one.
        return GetContiguousCurvesFromTop(new HashSet<Curve>(curves));
    }

    private IList<List<Curve>> GetContiguousCurvesFromTop(IList<Curve> curves) {
        return curves.Any()
            ? ChainCurves(new HashSet<Curve>(curves)).ToList()
            : new List<List<Curve>>();
    }

    public IList<List<Curve>> ChainCurves(HashSet<Curve> curves) {
        var allListCurves = new List<List<Curve>>();
        _rtree = GetTree(curves.ToList());
        // Depth-first flood fill: a curve is removed from the set as soon as it is pushed, so it
        // is visited once and joins only the first group that reaches it. Example: if A crosses B,
        // B touches C and D lies apart, the groups are {A,B,C} and {D}, in no fixed order.
        while (curves.Any()) {
            var plotContCurves = new HashSet<Curve>();
            var tocheck = new Stack<Curve>();
            var current = curves.First();
            curves.Remove(current);
            tocheck.Push(current);
            plotContCurves.Add(current);

            while (tocheck.Count > 0) {
                var checkedCurve = tocheck.Pop();
                // An unbound curve is not searched from, but if it started the group it still
                // forms a group of its own.
                if (!checkedCurve.IsBound) continue;


                plotContCurves.Add(checkedCurve);
                var tess = checkedCurve.Tessellate();
                var rectangle = _rectangleIndexer.ComputeBounds(tess);

                // The tree query only narrows the search by overlapping bounds. The Intersect test
                // below decides real contact, and Except also drops duplicates from the two
                // concatenated tree results.
                var intersectingPlots = GetCurveFromTree(rectangle);
                var excCurves = new List<Curve> { checkedCurve };

                foreach (var additionalPlot in intersectingPlots
                    .Except(excCurves)
                    .ToList()
                    .Where(x => checkedCurve.Intersect(x) != SetComparisonResult.Disjoint)
                    .Where(curves.Contains)
                    .ToList()) {
                    tocheck.Push(additionalPlot);
                    curves.Remove(additionalPlot);
                }
            }

            allListCurves.Add(plotContCurves.ToList());
        }

        return allListCurves;
    }

    private IList<List<Curve>> GetContiguousCurvesFromTop(HashSet<Curve> curves) {
        var generalList = new List<List<Curve>>();
        if (!curves.Any()) return generalList;
        while (curves.Any()) {
            var iterList = new List<Curve>();
            var current = curves.First();
            curves.Remove(current);
            // The tree is rebuilt from the curves still unassigned when each chain starts. Curves
            // that join this chain later stay in the tree and are filtered out by the iterList
            // check.
            _rtree = GetTree(curves.ToList());
            iterList.Add(current);
            var lastCurve = current;
            var firstCurve = current;
            while (true) {
                // Members are appended in the order they are found, not in end-to-end order,
                // because curves joined at the head also go to the end of the list.
                var (curve, indexCurve, direct) = GetModifyingContiguousItem(iterList, lastCurve, firstCurve);
                if (curve == null) {
                    break;
                }

                iterList.Add(curve);
                curves.Remove(curve);
                // The reference for that end is stored in chain direction: a candidate matched
                // reversed is kept reversed, so its endpoint 1 or 0 becomes the new free end. The
                // curve added to the list keeps its original orientation.
                var curveToReferenceEnd = direct ? curve.CreateReversed() : curve;
                if (indexCurve == 0)
                    firstCurve = curveToReferenceEnd;
                if (indexCurve == 1)
                    lastCurve = curveToReferenceEnd;
            }

            generalList.Add(iterList);
        }

        return generalList;
    }

    private (Curve curve, int index, bool direct) GetModifyingContiguousItem(List<Curve> iterList, Curve lastCurve, Curve firstCurve) {
        // Tries the tail (index 1, lastCurve) before the head (index 0, firstCurve), and at each
        // end tries the candidate as is before its reversed copy. The first hit wins.
        for (var i = 1; i >= 0; i--)
        for (var j = 0; j < 2; j++) {
                var curve = GetContiguousItem(iterList, i == 1 ? lastCurve : firstCurve, i, j == 1);
                if (curve != null) {
                    return (curve, i, j == 1);
                }
            }

        return (null, default(int), default(bool));
    }

    private Curve GetContiguousItem(List<Curve> iterList, Curve curve, int index, bool samedirect) {
        var point = curve.GetEndPoint(index);
        var rect = _rectangleIndexer.ComputeBounds(new List<XYZ> { point });
        var list = GetCurveFromTree(rect)
            .Where(x => !iterList.Contains(x) && (index == 1
                ? AreConnected(curve, samedirect ? x.CreateReversed() : x)
                : AreConnected(samedirect ? x.CreateReversed() : x, curve))).ToList();
        // Chooses which endpoint of the unreversed candidate must sit on the free end. At the tail
        // this is the start (0) as is and the end (1) when reversed; at the head it is the other
        // way round.
        var direct = samedirect ? index : index == 0 ? 1 : 0;
        return index == 1
            ? list.FirstOrDefault(x => x.GetEndPoint(direct).IsAlmostEqualTo(point))
            : list.FirstOrDefault(x => x.GetEndPoint(direct).IsAlmostEqualTo(point));
    }

    /// <summary>
    /// Returns bounds that either overlap or are contained, so the same curve can appear twice.
    /// </summary>
    private IList<Curve> GetCurveFromTree(Rectangle rectangle) {
        return _rtree.Intersects(rectangle).Concat(_rtree.Contains(rectangle)).ToList();
    }

    public static bool AreConnected(Curve referenceCurve, Curve curve) {
        var isNotLine = !IsLine(referenceCurve);
        var isCurveNotLine = !IsLine(curve);
        // A line-like curve only continues another line-like one, and a non-line only continues a
        // non-line.
        if (isNotLine && !isCurveNotLine) return false;
        if (!isNotLine && isCurveNotLine) return false;
        var point = GetEndDirection(referenceCurve, 1);
        var curvepoint = GetEndDirection(curve, 0);
        // Compares the plan unit tangents where the reference ends and the candidate starts,
        // within 0.2, so a sharp turn does not chain.
        return point.IsAlmostEqualTo(curvepoint, 0.2);
    }

    private static bool IsLine(Curve curve) {
        if (curve is Line) return true;
        var tess = curve.Tessellate();
        if (!tess.Any()) return false;
        var first = tess.FirstOrDefault();
        var last = tess.LastOrDefault();
        // Ends closer than this threshold, as in a closed loop, count as not a line.
        if (first.DistanceTo(last) < 0.0032808398950131233)
            return false;
        var line = Line.CreateBound(first, last);
        var between = tess.Except(new List<XYZ> { first, last }).ToList();
        // Otherwise the curve counts as line-like when every interior tessellation point lies on
        // the chord between its ends.
        return !between.Any() || between.All(line.IsOnLine);
    }

    public static XYZ GetEndDirection(Curve curve, int e) {
        var tangentPoint = curve.ComputeDerivatives(curve.GetEndParameter(e), false).BasisX;
        // Z is dropped before normalizing, so only the plan direction is compared.
        var point = new XYZ(tangentPoint.X, tangentPoint.Y, 0);
        return point.Normalize();
    }
}
