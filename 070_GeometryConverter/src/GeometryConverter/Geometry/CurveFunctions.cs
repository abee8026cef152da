/*
 * Rebuilds closed Revit curve loops by pooling the curves of many loops and chaining them together
 * again. UnionCurveLoops flattens the input and drops every curve whose rounded start point is
 * shared by five or more curves. It orders the rest with SortCurvesContiguous, then builds loops
 * with CreateCurveLoops, which calls TryAddToLoop over and over to grow each chain. Both helpers
 * change the lists they are given: sorting swaps and reverses curves in place, and loop building
 * removes curves from its source list as it uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace GeometryConverter.Geometry
{
    internal static class CurveFunctions
    {
        /// <summary>
        /// Distance below which TryAddToLoop treats two endpoints as touching; it is looser than
        /// the roughly 0.0052 tolerance used in sorting.
        /// </summary>
        private static double _toleranceParameter = 1e-2;
        /// <summary>
        /// Decimal places used to round start-point coordinates into grouping keys, so 1.23456 and
        /// 1.23459 both become 1.2346 and land in one group.
        /// </summary>
        private static int _roundValue = 4;

        public static List<CurveLoop> UnionCurveLoops(List<CurveLoop> curveLoops)
        {
            // With fewer than five loops, the same list instance comes back with no merging or
            // filtering.
            if (curveLoops.Count < 5) return curveLoops;
            var sourceCurves = curveLoops.SelectMany(x => x.ToList()).ToList();
            // Curves are keyed by their rounded start point (normalized parameter 0); a point used
            // as a start by five or more curves drops all of them, while groups of one to four
            // pass through.
            sourceCurves = sourceCurves
                .GroupBy(x => (
                    Math.Round(x.Evaluate(0.0, true).X, _roundValue),
                    Math.Round(x.Evaluate(0.0, true).Y, _roundValue),
                    Math.Round(x.Evaluate(0.0, true).Z, _roundValue)))
                .Where(x => x.Count() < 5)
                .SelectMany(x => x)
                .ToList();
            // TryAddToLoop takes the first touching curve in list order, so this ordering decides
            // which candidate joins a chain when several touch the same end.
            sourceCurves = SortCurvesContiguous(sourceCurves);
            // Null entries come from empty input or a failed CurveLoop.Create; loops with fewer
            // than four curves, or open ones, are discarded too.
            curveLoops = CreateCurveLoops(sourceCurves)
                .Where(x => x != null)
                .Where(x => x.Count() >= 4)
                .Where(x => !x.IsOpen())
                .ToList();
            return curveLoops;
        }
        /// <summary>
        /// Сортирует кривые для обеспечения последовательности и непрерывности соединения.
        /// <para/>
        /// Метод работает как пузырьковая сортировка путем итерации, но такая что:
        /// - Начальное значение внешнего цикла зафиксировано на 0
        /// - Сортировка выполняется путем поиска совпадений с концом текущей кривой.
        /// - Если конечная точка текущей кривой совпадает с начальной точкой последующей кривой,
        /// то последующая кривая перемещается на место текущей.
        /// - Если конечная точка текущей кривой совпадает с конечной точкой последующей кривой,
        /// то последующая кривая разворачивается и перемещается на место текущей
        /// - Если для первой кривой не найдено продолжения, она однократно разворачивается,
        /// чтобы найти совпадение с другого ее конца.
        /// 
        /// Точность сравнения точек устанавливается в 1/16 дюйма.
        /// </summary>
        /// <param name="curves">Список кривых, которые нужно упорядочить</param>
        /// <returns>Упорядоченный список кривых, где каждая кривая непрерывно соединена со следующей</returns>
        public static List<Curve> SortCurvesContiguous(List<Curve> curves)
        {
            if (curves.Count.Equals(0) || curves.Count.Equals(1)) return curves;
            try
            {
                var tolerence = (1d / 12d) / 16d;
                // Limits the reversed retry of the first curve to a single attempt, so a first
                // curve with no match cannot make the loop spin forever.
                var firstReversed = false;
                for (int i = 0; i < curves.Count; i++)
                {
                    var found = false;
                    var iEndPoint = curves[i].GetEndPoint(1);
                    // Only curves after i are searched; a match is swapped into slot i+1, so the
                    // next outer pass carries the chain on from it.
                    for (var j = i + 1; j < curves.Count; j++)
                    {
                        var jEndPoint = curves[j].GetEndPoint(0);
                        XYZ vector = jEndPoint - iEndPoint;
                        double distance = vector.GetLength();
                        if (tolerence > distance)
                        {
                            if (i + 1 != j)
                            {
                                Curve tmp = curves[i + 1];
                                curves[i + 1] = curves[j];
                                curves[j] = tmp;
                            }

                            found = true;
                            break;
                        }

                        // The candidate's start did not match, so its end is tried; a hit is
                        // stored reversed so that its start now meets curve i.
                        jEndPoint = curves[j].GetEndPoint(1);
                        vector = jEndPoint - iEndPoint;
                        distance = vector.GetLength();
                        if (tolerence > distance)
                        {
                            if (i + 1 == j)
                                curves[i + 1] = curves[j].CreateReversed();
                            else
                            {
                                Curve tmp = curves[i + 1];
                                curves[i + 1] = curves[j].CreateReversed();
                                curves[j] = tmp;
                            }

                            found = true;
                            break;
                        }
                    }

                    // Past index 0, a curve with no successor leaves the order as it is and the
                    // outer loop moves on.
                    if (i.Equals(0))
                    {
                        if (!found && !firstReversed)
                        {
                            curves[i] = curves[i].CreateReversed();
                            firstReversed = true;
                            // After the decrement, the for-increment brings i back to 0, so the
                            // reversed first curve is matched again from its other end.
                            i--;
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            // If an exception was swallowed, the list is returned partly sorted; in every case the
            // caller's own list instance is returned.
            return curves;
        }
        /// <summary>
        /// Runs lazily and uses up sourceCurves: the curves of each yielded loop are removed from
        /// the caller's list, so full enumeration empties it.
        /// </summary>
        public static IEnumerable<CurveLoop> CreateCurveLoops(List<Curve> sourceCurves)
        {
            // Empty input yields a single null rather than nothing.
            if (!sourceCurves.Any())
                yield return null;
            while (sourceCurves.Any())
            {
                CurveLoop curveLoop;
                var targetCurves = new List<Curve> { sourceCurves.First() };
                sourceCurves.RemoveAt(0);
                // Keeps extending the chain until no remaining curve touches either end.
                while (TryAddToLoop(sourceCurves, targetCurves)) { }
                curveLoop = null;
                // If CurveLoop.Create throws, null is yielded for this chain, and its curves are
                // not put back into the source.
                try
                {
                    curveLoop = CurveLoop.Create(targetCurves);
                }
                catch (Exception) { }
                yield return curveLoop;
                targetCurves = null;
            }
        }
        /// <summary>
        /// Adds at most one curve per call: it appends the first source curve whose start lies
        /// within 0.01 of the chain's end, or else prepends one whose end lies near the chain's
        /// start. No curve is reversed here, so only pieces that already run in a matching
        /// direction are joined.
        /// </summary>
        public static bool TryAddToLoop(List<Curve> sourceCurves, List<Curve> targetCurves)
        {
            Curve first = targetCurves.First();
            var last = targetCurves.Last();
            foreach (Curve curve in sourceCurves)
            {
                double num = last.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0));
                if (num < _toleranceParameter)
                {
                    targetCurves.Add(curve);
                    // Removing a curve inside the foreach works only because the method returns at
                    // once, before the enumerator moves on.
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
