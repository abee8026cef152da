/*
 * Splits a curve list into CurveLoops and empties the caller's list along the way. Each pass
 * starts a chain from the first remaining curve, extends it while TryAttachCurve returns true, and
 * then yields the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class CurveLoopBuilder
{
    public static IEnumerable<CurveLoop> BuildCurveLoops(this IList<Curve> curveGroup, bool reverse = false, double? tolerance = null)
    {
        // An empty list yields a single null, and then the while loop never runs.
        if (!curveGroup.Any())
            yield return null;

        while (curveGroup.Any())
        {

            var sortedCurves = new List<Curve>() {curveGroup.First()};
            curveGroup.RemoveAt(0);

            while (TryAttachCurve(curveGroup, sortedCurves, reverse, tolerance ?? UnitConstants.Tolerance)) ;

            CurveLoop retrunVal = null;
            try
            {
                retrunVal = CurveLoop.Create(sortedCurves);
            }
            catch (Exception e)
            {
            }

            // This is null when CurveLoop.Create throws, and the passes continue on the remaining
            // curves.
            yield return retrunVal;
        }
    }
}
