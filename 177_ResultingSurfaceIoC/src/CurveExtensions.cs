/*
 * Extends Revit curves with a helper that returns the points where two curves meet, as a list of
 * XYZ.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal static class CurveExtensions
    {
        public static IList<XYZ> IntersectPoints(this Curve firstCurve, Curve secondCurve)
        {
            return IntersectionMe_Primary(firstCurve, secondCurve);
        }

        private static IList<XYZ> IntersectionMe_Primary(Curve firstCurve, Curve secondCurve)
        {
            var intersectionResult = firstCurve.Intersect(secondCurve, out var intersectArrays);
            // Only an Overlap result yields points. Any other comparison result gives an empty
            // list rather than null, so callers can loop over the result without checks.
            if (!intersectionResult.Equals(SetComparisonResult.Overlap))
            {
                return new List<XYZ>();
            }
            return intersectArrays.Cast<IntersectionResult>().Select(inter => inter.XYZPoint).ToList();
        }
    }
