/*
 * Treats a loop of curves as HighlightedCurves that share one host id, and groups them into
 * HighlightedLoopParts through GeomUtils.SimplifyCurveList2. To highlight between two picked
 * points, each point is matched to its nearest curve. If both points match the same curve, the
 * span between their projected parameters is highlighted. Otherwise the loop is walked by index in
 * both directions, with wrap-around. Each walk is measured as its interior curves plus the cut end
 * pieces, and the shorter walk is highlighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Utils.GeomUtilsNS;

namespace PasteCurb.Common.DTOClasses
{
    public class HighlightedLoop
    {
        private readonly IList<HighlightedCurve> _highlightedCurves;
        private readonly IList<HighlightedLoopPart> _highlightedLoopParts ;

        public HighlightedLoop(IList<Curve> curveList, ElementId hostId)
        {
            _highlightedCurves = curveList.Select(c => new HighlightedCurve(c, hostId)).ToList();
            _highlightedLoopParts =  GeomUtils.SimplifyCurveList2(_highlightedCurves);
        }

        public bool IsFullyHighlighted => _highlightedCurves.All(hc => hc.IsFullyHighlighted());
        public bool IsAnyHighlighted =>_highlightedCurves.Any(hc => hc.IsAnyPartHighlighted);

        public double MinDistance(XYZ point)
        {
            // Enumerable.Min throws on a loop with no curves.
            return _highlightedCurves.Select(c => c.Curve).Min(c => c.Distance(point));
        }

        public HighlightedLoopPart GetNearestPart(XYZ point)
        {
            // This returns null when the loop has no parts.
            return _highlightedLoopParts.OrderBy(p => p.MinDistance(point)).FirstOrDefault();
        }

        public void Highlight(XYZ firstPoint, XYZ secondPoint)
        {
            var firstCurve = GetCurveForPoint(firstPoint);
            var secondCurve = GetCurveForPoint(secondPoint);
            // The same instance for both points means both lie nearest one curve, so no walk
            // around the loop is needed.
            if (firstCurve == secondCurve)
            {
                Highlight(firstCurve, firstPoint, secondPoint);
                return;
            }

            var longSet = GetLoopSet(firstPoint, secondPoint);
            var shortSet = GetLoopSet(secondPoint, firstPoint);

            // The names give only the walk direction. The set with the smaller total length is
            // used, and a tie goes to shortSet.
            var minSet = GetTotalLength(longSet) < GetTotalLength(shortSet) ? longSet : shortSet;
            Highlight(minSet);
        }

        private void Highlight(TemporarySet set)
        {
            // Every index except the first and the last is highlighted in full. GetLoopSet always
            // puts at least two indexes in a set, so the range is never negative.
            foreach (var curve in set.Indexes.ToList().GetRange(1, set.Indexes.Count - 2).Select(GetCurveForIndex))
            {
                curve.Highlight(0, 1);
            }
            // The first curve is highlighted from the picked point to its end, and the last curve
            // from its start to the picked point.
            _highlightedCurves[set.Indexes[0]].Highlight(set.StartParam, 1);
            _highlightedCurves[set.Indexes.Last()].Highlight(0, set.EndParam);
        }

        private double GetTotalLength(TemporarySet set)
        {
            // A piece whose split returns null counts as length 0.
            return set.Indexes.ToList().GetRange(1, set.Indexes.Count - 2).Select(GetHCurveForIndex).Sum(h => h.Curve.Length)
                + (GeomUtils.MakeSplit(_highlightedCurves[set.Indexes[0]].Curve, _highlightedCurves[set.Indexes[0]].Curve.Evaluate(set.StartParam, true), 1)?.Length ?? 0)
                + (GeomUtils.MakeSplit(_highlightedCurves[set.Indexes.Last()].Curve, _highlightedCurves[set.Indexes.Last()].Curve.Evaluate(set.EndParam, true), 0)?.Length ?? 0);
        }

        private TemporarySet GetLoopSet(XYZ firstPoint, XYZ secondPoint)
        {
            var hCurve1 = GetCurveForPoint(firstPoint);
            var hCurve2 = GetCurveForPoint(secondPoint);
            int firstIndex = _highlightedCurves.IndexOf(hCurve1);
            int secondIndex = _highlightedCurves.IndexOf(hCurve2);
            // With 5 curves (maxIndex 4), first 3 and second 1 give the range [4, 0] and the set
            // [3, 4, 0, 1]. The reverse call gives [1, 2, 3].
            var range = GetRange(firstIndex, secondIndex, _highlightedCurves.Count - 1);
            List<int> set = new List<int>() { firstIndex };
            set.AddRange(range);
            set.Add(secondIndex);
            var param = hCurve1.Curve.Project(firstPoint).Parameter;
            // The parameter is normalized to 0..1 to match the ranges HighlightedCurve stores.
            var firstCurveParam = hCurve1.Curve.ComputeNormalizedParameter(param);
            var param2 = hCurve2.Curve.Project(secondPoint).Parameter;
            var secondCurveParam = hCurve2.Curve.ComputeNormalizedParameter(param2);
            return new TemporarySet(set, firstCurveParam, secondCurveParam);
        }

        private IList<int> GetRange(int start, int end, int maxIndex)
        {
            List<int> result = new List<int>();
            // Indexes wrap from maxIndex to 0. The walk stops on reaching end, so end itself is
            // not included.
            int i = start == maxIndex ? 0 : start + 1;
            while (true)
            {
                if (i == end) break;
                result.Add(i);
                i = i == maxIndex ? 0 : i + 1;
            }

            return result;
        }

        private HighlightedCurve GetCurveForPoint(XYZ point)
        {
            // This picks the nearest curve, with ties going to the earlier one, and returns null
            // if the loop is empty.
            return _highlightedCurves.OrderBy(c => c.Curve.Distance(point)).FirstOrDefault();
        }

        private void Highlight(HighlightedCurve hCurve, XYZ firstPoint, XYZ secondPoint)
        {
            double firstParam = hCurve.Curve.Project(firstPoint).Parameter;
            double firstCurveParam = hCurve.Curve.ComputeNormalizedParameter(firstParam);
            double secondParam = hCurve.Curve.Project(secondPoint).Parameter;
            double secondCurveParam = hCurve.Curve.ComputeNormalizedParameter(secondParam);
            // The two parameters are sorted, because the points may be picked in either order
            // along the curve.
            double start = Math.Min(firstCurveParam, secondCurveParam);
            double end = Math.Max(firstCurveParam, secondCurveParam);
            hCurve.Highlight(start, end);
        }

        public void FullHighlight()
        {
            foreach (var hCurve in _highlightedCurves)
            {
                hCurve.Highlight(0, 1);
            }
        }

        public void Unhighlight()
        {
            foreach (var hCurve in _highlightedCurves)
            {
                hCurve.Unhighlight();
            }
        }

        public IList<HighlightedCurve> GetHighlightedCurvesWithParts()
        {
            return  _highlightedCurves.Where(c => c.IsAnyPartHighlighted).ToList();
        }

        /// <summary>
        /// This does the same lookup as GetHCurveForIndex.
        /// </summary>
        private HighlightedCurve GetCurveForIndex(int index)
        {
            return _highlightedCurves[index];
        }

        private HighlightedCurve GetHCurveForIndex(int index)
        {
            return _highlightedCurves[index];
        }
    }
}
