/*
 * Groups a curve list into CurveLoops and consumes the list passed in. Each pass starts from the
 * first curve, extends the chain through TryAppendCurve, and yields the created loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class CurveLoopExtractor
{
    public static IEnumerable<CurveLoop> ChainCurveLoops(IList<Curve> curveGroup, bool reverse, double? tolerance)
    {
        // Empty input yields one null and nothing more.
        if (!curveGroup.Any())
            yield return null;

        while (curveGroup.Any())
        {
            var sortedCurves = new List<Curve>() {curveGroup.First()};
            curveGroup.RemoveAt(0);

            while (TryAppendCurve(curveGroup, sortedCurves, reverse, tolerance ?? DefaultTolerance)) ;

            CurveLoop retrunVal = null;
            try
            {
                retrunVal = CurveLoop.Create(sortedCurves);
            }
            catch (Exception e)
            {
            }

            // This is null whenever CurveLoop.Create throws for the collected chain.
            yield return retrunVal;
        }
    }
}
