/*
 * Compares two Revit curves and returns the set comparison together with any intersection points.
 * The Intersect members are found by reflection, so the same code runs whichever form the loaded
 * API exposes. CompareCurves picks a path from flags computed when the type initializes. It uses
 * the result-object form when all five of its members were found, otherwise the overload with an
 * out IntersectionResultArray, otherwise it reports a plain Disjoint.
 */
using ArrangeWalls.Common;
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

internal static partial class CurveExtensions
{
    private static readonly MethodInfo intersectMethod;

    private static readonly object intersectOption = null;

    private static readonly PropertyInfo resultProperty;

    private static readonly MethodInfo overlapsMethod;

    private static readonly PropertyInfo pointProperty;

    private static readonly MethodInfo setPointMethod;

    /// <summary>
    /// Looks up Curve.Intersect(Curve, out IntersectionResultArray); MakeByRefType is needed
    /// because reflection matches an out parameter only by its by-reference type, and the field is
    /// null when no such overload exists.
    /// </summary>
    private static readonly MethodInfo legacyIntersectMethod = typeof(Curve).GetMethod("Intersect", new Type[]
    {
    typeof(Curve),
    typeof(IntersectionResultArray).MakeByRefType()
    });

    /// <summary>
    /// True only when every member the result-object path uses was resolved; a single missing one
    /// sends CompareCurves to the legacy overload.
    /// </summary>
    private static readonly bool hasIntersectApi = CurveExtensions.intersectMethod != null && CurveExtensions.resultProperty != null && CurveExtensions.overlapsMethod != null && CurveExtensions.pointProperty != null && CurveExtensions.setPointMethod != null;

    private static readonly bool hasLegacyIntersect = CurveExtensions.legacyIntersectMethod != null;

    public static SetComparisonResult CompareCurves(this Curve curve, Curve other, out IntersectionResultArray results)
    {
        results = null;
        SetComparisonResult comparison;
        if (CurveExtensions.hasIntersectApi)
        {
            comparison = CurveExtensions.CompareWithResultApi(curve, other, out results);
        }
        else if (CurveExtensions.hasLegacyIntersect)
        {
            comparison = CurveExtensions.CompareWithLegacyApi(curve, other, out results);
        }
        else
        {
            // With neither API available the curves are reported as not touching and results stays
            // null, so callers must check results before using it.
            comparison = SetComparisonResult.Disjoint;
        }
        return comparison;
    }

    private static SetComparisonResult CompareWithResultApi(Curve curve, Curve other, out IntersectionResultArray results)
    {
        results = null;
        object intersectResult = null;
        // The second argument is intersectOption, passed in the options position of the call.
        object[] arguments = new object[]
        {
    other,
    CurveExtensions.intersectOption
        };
        intersectResult = CurveExtensions.intersectMethod.Invoke(curve, arguments);
        SetComparisonResult comparison = (SetComparisonResult)CurveExtensions.resultProperty.GetValue(intersectResult);
        // Disjoint returns early with results still null rather than an empty array.
        if (comparison == SetComparisonResult.Disjoint)
        {
            return comparison;
        }
        results = new IntersectionResultArray();
        IEnumerable overlaps = CurveExtensions.overlapsMethod.Invoke(intersectResult, null) as IEnumerable;
        if (overlaps != null)
        {
            foreach (object overlap in overlaps)
            {
                // Each overlap adds one IntersectionResult whose point is copied in through
                // setPointMethod; an exception from that call is swallowed and the entry is
                // appended anyway.
                XYZ point = (XYZ)CurveExtensions.pointProperty.GetValue(overlap);
                IntersectionResult result = new IntersectionResult();
                try
                {
                    CurveExtensions.setPointMethod?.Invoke(result, new object[]
                    {
                    point
                    });
                }
                catch (Exception)
                {
                }
                if (result != null)
                {
                    results.Append(result);
                }
            }
        }
        return comparison;
    }

    private static SetComparisonResult CompareWithLegacyApi(Curve curve, Curve other, out IntersectionResultArray results)
    {
        object[] arguments = new object[]
        {
    other,
    null
        };
        // Reflection writes the out parameter back into the arguments array, so the intersection
        // array is read from slot 1 after Invoke returns.
        SetComparisonResult invokeResult = (SetComparisonResult)CurveExtensions.legacyIntersectMethod.Invoke(curve, arguments);
        results = (arguments[1] as IntersectionResultArray);
        SetComparisonResult comparison = invokeResult;
        return comparison;
    }
}
