/*
 * Splits curves into CurveLoops: each group is seeded with the first remaining curve, which is
 * removed from the caller's list, then AppendConnectedCurves is called until it returns false. A
 * null is yielded for empty input and for any group CurveLoop.Create rejects, so callers must
 * handle nulls.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Geometry.Curves
{
    public static partial class CurveFunctions
    {
        public static IEnumerable<CurveLoop> GetCurveLoops(IList<Curve> curves, bool checkDirection = false, double? tolerance = null)
        {
            if (!curves.Any())
            {
                // Empty input yields one null, and the while loop below then does nothing.
                yield return null;
            }

            while (curves.Any())
            {
                List<Curve> list = new List<Curve>
                {
                    curves.First()
                };
                curves.RemoveAt(0);

                while (CurveFunctions.AppendConnectedCurves(curves, list, checkDirection, tolerance ?? CurveFunctions.arcTolerance))
                {
                }

                CurveLoop curveLoop = null;
                try
                {
                    curveLoop = CurveLoop.Create(list);
                }
                catch (Exception)
                {
                    // failed to create CurveLoop
                }
                yield return curveLoop;
            }
        }
    }
}
