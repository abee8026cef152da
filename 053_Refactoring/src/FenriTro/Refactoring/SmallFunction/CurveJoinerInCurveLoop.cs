/*
 * Merges consecutive curves that continue each other: straight lines with the same direction
 * become one line, and arcs with the same center and radius become one arc. Curves are converted
 * to iCurve, merged in place by a backward pass over the list, and converted back to curves or a
 * curve loop. Points, directions, centers and radii are matched by rounding to Znak digits.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using CurveConversion = GeometryHelpers;

namespace FenriTro.Refactoring.SmallFunction
{
    public static class CurveJoinerInCurveLoop
    {
        /// <summary>
        /// Number of decimal digits used when comparing points, directions, centers and radii.
        /// </summary>
        private static int Znak = 3;

        /// <summary>
        /// Each loop in the list is replaced in place by its merged version; the list itself keeps
        /// its length.
        /// </summary>
        public static void RunCurveLoops(List<CurveLoop> crvls)
        {
            for (int i = 0; i < crvls.Count; i++)
            {
                crvls[i] = Run(crvls[i]);
            }
        }

        /// <summary>
        /// Returns a new list; with fewer than two curves nothing is merged, since the pass needs a
        /// pair.
        /// </summary>
        public static List<Curve> RunCurves(List<Curve> curves)
        {
            List<iCurve> icurves = CurveConversion.ToListiCurve(curves);
            Run(icurves);
            List<Curve> curvesN = CurveConversion.ToListCurve(icurves);
            return curvesN;
        }

        /// <summary>
        /// Returns the joined loop, or the given one when nothing was joined.
        /// </summary>
        private static CurveLoop Run(CurveLoop crvl)
        {
            List<iCurve> icurves = CurveConversion.ToListiCurve(crvl);
            // Run tells only of the last pair tried; every join drops one curve.
            var count = icurves.Count;
            Run(icurves);

            if (icurves.Count < count)
            {
                // The loop is rebuilt only when a merge happened; otherwise the given loop object
                // is returned.
                crvl = CurveConversion.ToCurveLoop(icurves);
            }
            return crvl;
        }

        private static bool Run(List<iCurve> icurves)
        {
            bool run = false;
            // Walking from the end lets a merged curve at i-1 be tested against i-2 on the next
            // step. Example with collinear segments 0, 1 and 2: i=2 merges 1 and 2 into index 1,
            // then i=1 merges 0 with that result, leaving one line. The pair made of the last and
            // first curve is never tested.
            for (int i = icurves.Count - 1; i >= 1; i--)
            {
                bool isMatchAble
= EndPointAndStartPointFromPrevIteratorIsEqual(icurves, i, out var prev, out var curr);

                if (!isMatchAble){
                    continue;
                }
                else
                {
                    // Line merging is tried first, and arcs are tried only when it fails.
                    run = IsParallelAndDropCurve(icurves, i, prev, curr);
                    if (run) { continue; }
                    run = IsArcIfSoGetExternalCurve(icurves, i, prev, curr);
                }
            }
            return run;
        }

        /// <summary>
        /// True when the previous curve's end point equals the current curve's start point at Znak
        /// digits.
        /// </summary>
        private static bool EndPointAndStartPointFromPrevIteratorIsEqual(List<iCurve> icurves, int current, out iCurve prev, out iCurve curr)
        {
            prev = icurves[current-1];
            curr = icurves[current];

            var xyzPrevEnd = curr.StartPoint();
            var xyzCurrStart = prev.EndPoint();

            var p = CurveConversion.XYZCompareE(xyzPrevEnd, xyzCurrStart, CurveJoinerInCurveLoop.Znak);
            if (!p) { return false; }
            return true;
        }

        private static bool IsArcIfSoGetExternalCurve(List<iCurve> curves, int current, iCurve prev, iCurve current1)
        {
            bool isRun = false;
            if (prev.isArc() && current1.isArc())
            {
                // Two arcs that are each other's reversal (start and end swapped, at 5 digits) are
                // never joined.
                bool xyCompareArc = XYComparePointArcStartEndFromTwoArcs(prev, current1);
                if (xyCompareArc)
                {
                    isRun = false;
                }
                else
                {

                    bool xCompare = CurveJoinerInCurveLoop.CompareTwoArc(prev.ToArc(), current1.ToArc(), CurveJoinerInCurveLoop.Znak);
                    if (xCompare)
                    {
                        Autodesk.Revit.DB.XYZ pot1 = prev.StartPoint();
                        Autodesk.Revit.DB.XYZ pot2 = current1.EndPoint();
                        Autodesk.Revit.DB.XYZ pot3 = prev.EndPoint();

                        // The new arc runs from prev's start to the current curve's end and passes
                        // through the shared joint prev.EndPoint(), so it covers both original
                        // arcs.
                        var crAr = Arc.Create(pot1, pot2, pot3);
                        CurveJoinerInCurveLoop.ReplaceIndexie(curves, current, CurveConversion.ToiCurve(crAr));

                        isRun = true;
                    }
                }
            }
            return isRun;
        }

        private static bool IsParallelAndDropCurve(List<iCurve> curves, int current, iCurve prev, iCurve current1)
        {
            bool isRun = false;
            if (prev.isLine() && current1.isLine())
            {
                var xComparePar = CurveJoinerInCurveLoop.CompareTwoLine(prev, current1, Znak);
                if (xComparePar)
                {
                    // Directions are compared exactly after rounding, so lines pointing in
                    // opposite directions are not merged; the new line spans from prev's start to
                    // the current curve's end.
                    var line = new iCurve(prev.StartPoint(), current1.EndPoint());
                    CurveJoinerInCurveLoop.ReplaceIndexie(curves, current, line);
                    isRun = true;
                }
            }
            return isRun;
        }

        /// <summary>
        /// Puts the merged curve at i-1 and removes i, so the list shrinks by one and the indexes
        /// below i stay valid for the backward loop.
        /// </summary>
        private static void ReplaceIndexie(List<iCurve> icurves, int i, iCurve cCurve)
        {
            icurves[i - 1] = cCurve;
            icurves.RemoveAt(i);
        }
        #region static
        private static bool CompareTwoArc(Arc circ, Arc curr, int znak)
        {
            bool isMatch = false;
            // Both the radius and the center must match at znak digits.
            if (Math.Round(circ.Radius, znak) == Math.Round(curr.Radius, znak) && CurveConversion.XYZCompareE(circ.Center, curr.Center, znak))
            {
                isMatch = true;
            }
            return isMatch;
        }

        private static bool XYComparePointArcStartEndFromTwoArcs(iCurve circ, iCurve curr)
        {
            if (CurveConversion.XYZCompareE(curr.StartPoint(), circ.EndPoint(), 5) && CurveConversion.XYZCompareE(curr.EndPoint(), circ.StartPoint(), 5))
            {
                return true;
            }
            return false;

        }
        private static bool CompareTwoLine(iCurve circ, iCurve curr, int znak)
        {
            return (CurveConversion.XYZCompareE(circ.ToLine().Direction.Normalize(), curr.ToLine().Direction.Normalize(), znak));
        }
        #endregion static
    }
}
