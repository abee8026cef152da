using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace GeometryConverter.Geometry
{
    internal static class CurveFunctions
    {
        private static double _toleranceParameter = 1e-2;
        private static int _roundValue = 4;

        public static List<CurveLoop> UnionCurveLoops(List<CurveLoop> curveLoops)
        {
            // Fewer than five loops are returned as the same list, untouched.
            if (curveLoops.Count < 5) return curveLoops;
            var sourceCurves = curveLoops.SelectMany(x => x.ToList()).ToList();
            // Curves are grouped by start point rounded to four decimals, and every curve at a
            // point shared by five or more curves is dropped.
            sourceCurves = sourceCurves
                .GroupBy(x => (
                    Math.Round(x.Evaluate(0.0, true).X, _roundValue),
                    Math.Round(x.Evaluate(0.0, true).Y, _roundValue),
                    Math.Round(x.Evaluate(0.0, true).Z, _roundValue)))
                .Where(x => x.Count() < 5)
                .SelectMany(x => x)
                .ToList();
            sourceCurves = SortCurvesContiguous(sourceCurves);
            // Only closed loops of at least four curves are kept, and null entries are filtered
            // out here.
            curveLoops = CreateCurveLoops(sourceCurves)
                .Where(x => x != null)
                .Where(x => x.Count() >= 4)
                .Where(x => !x.IsOpen())
                .ToList();
            return curveLoops;
        }
        public static IEnumerable<CurveLoop> CreateCurveLoops(List<Curve> sourceCurves)
        {
            if (!sourceCurves.Any())
                yield return null;
            while (sourceCurves.Any())
            {
                CurveLoop curveLoop;
                var targetCurves = new List<Curve> { sourceCurves.First() };
                // The list passed in is consumed, and each curve ends up in exactly one candidate
                // loop.
                sourceCurves.RemoveAt(0);
                // Each pass adds one touching curve, so this stops once neither end of the chain
                // meets a remaining curve.
                while (TryAddToLoop(sourceCurves, targetCurves)) { }
                curveLoop = null;
                try
                {
                    // If Create throws, null is yielded for this chain.
                    curveLoop = CurveLoop.Create(targetCurves);
                }
                catch (Exception) { }
                yield return curveLoop;
                targetCurves = null;
            }
        }
        public static bool TryAddToLoop(List<Curve> sourceCurves, List<Curve> targetCurves)
        {
            Curve first = targetCurves.First();
            var last = targetCurves.Last();
            foreach (Curve curve in sourceCurves)
            {
                // A gap under 0.01 counts as touching. Returning right after Remove keeps the
                // foreach from running on over a changed list.
                double num = last.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0));
                if (num < _toleranceParameter)
                {
                    targetCurves.Add(curve);
                    sourceCurves.Remove(curve);
                    return true;
                }
                num = first.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1));
                if (num < _toleranceParameter)
                {
                    targetCurves.Insert(0, curve);
                    sourceCurves.Remove(curve);
                    return true;
                }
            }
            return false;
        }
    }
}
