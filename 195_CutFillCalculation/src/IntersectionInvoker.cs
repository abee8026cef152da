/*
 * Wraps Revit's curve-to-curve intersection behind extension methods that choose a call path at
 * run time through reflection. One path invokes a comparison method with an option object and
 * reads the comparison out of the returned object. The other path invokes a method whose second
 * argument receives the intersection array. The cached MethodInfo and PropertyInfo fields and the
 * two flags are shared by every call, and when neither flag is set both overloads return Disjoint
 * without touching the curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

/// <summary>
/// Provides extension methods for the Autodesk.Revit.DB.Curve class
/// </summary>
internal static class IntersectionInvoker
{
    /// <summary>
    /// Compares with other curve and returns the result.
    /// </summary>
    /// <returns>Result of the comparison.</returns>
    public static SetComparisonResult RelateTo(this Curve a, Curve b)
    {
        // The 2014-style path passes the simple option and reads only the comparison property off
        // the returned object, so no point data is built.
        if (IsR2014)
        {
            object interResult = mi_Compare_R2014.Invoke(a, new[] {b, IntersectArgSimple});
            return (SetComparisonResult)pi_Compare_R2014.GetValue(interResult);
        }
        else if (IsR2013)
        {
            // The second slot receives the reflected method's out argument, which this overload
            // ignores.
            object[] arry = { b, null };
            return (SetComparisonResult)mi_Compare_R2013.Invoke(a, arry);
        }

        return SetComparisonResult.Disjoint;
    }

    /// <summary>
    /// Compares with other curve and returns the result.
    /// When Revit version supports get intersections than return intersection points result.
    /// </summary>
    /// <param name="b">The other curve.</param>
    /// <param name="resultArray">If Revit version supports get intersections than put here intersection results otherwise null.</param>
    /// <returns>Result of the comparison.</returns>
    public static SetComparisonResult RelateTo(this Curve a, Curve b, out IntersectionResultArray resultArray)
    {
        // The out parameter must be assigned before any return, so callers get null whenever
        // neither branch runs.
        resultArray = null;
        if (IsR2014)
        {
            return R2014_Compare(a, b, out resultArray);
        }
        else if (IsR2013)
        {
            return R2013_Compare(a, b, out resultArray);
        }

        return SetComparisonResult.Disjoint;
    }

    private static SetComparisonResult R2014_Compare(Curve a, Curve b, out IntersectionResultArray resultArray)
    {
        resultArray = null;
        // The option that carries results makes the returned object enumerable into per-point
        // data.
        object interResult = mi_Compare_R2014.Invoke(a, new[] {b, IntersectArgWithResults});
        SetComparisonResult setComp = (SetComparisonResult)pi_Compare_R2014.GetValue(interResult);

        // Disjoint curves leave resultArray null rather than empty, so callers must check for null
        // before reading it.
        if (setComp == SetComparisonResult.Disjoint)
        {
            return setComp;
        }
        else
        {
            // get a curve comparison result
            resultArray = new IntersectionResultArray();

            // If the conversion yields no enumerable, an empty but non-null array is returned
            // along with the non-disjoint result.
            var comparisonResult = mi_AsIntersectionResults_R2014.Invoke(interResult, null) as System.Collections.IEnumerable;
            if (comparisonResult != null)
            {
                foreach (var oneResult in comparisonResult)
                {
                    XYZ ptInter = (XYZ)pi_XYZPoint_R2014.GetValue(oneResult);
                    // An absent parameter property falls back to 0.0 instead of failing.
                    double u1 = pi_UUnboundParam_R2014 != null ? (double)pi_UUnboundParam_R2014.GetValue(oneResult) : 0.0;
                    double u2 = pi_VUnboundParam_R2014 != null ? (double)pi_VUnboundParam_R2014.GetValue(oneResult) : 0.0;
                    IntersectionResult inter = new IntersectionResult();
                    UV the = null;

                    // Any exception from the setters is caught and ignored so one item cannot
                    // abort the loop; the entry is appended anyway, possibly without its point or
                    // parameters.
                    try
                    {
                        mi_XYZPoint_R2014_Set?.Invoke(inter, new[] { ptInter });
                        // Both unbound parameters are packed as the U and V of one UV value before
                        // being set.
                        the = new UV(u1, u2);
                        mi_UUnboundParam_R2014_Set?.Invoke(inter, new[] { the });
                    }
                    catch (Exception)
                    {
                    }
                    resultArray.Append(inter);
                }
            }

            return setComp;
        }
    }

    private static SetComparisonResult R2013_Compare(Curve a, Curve b, out IntersectionResultArray resultArray)
    {
        resultArray = null;
        object[] arry = { b, null };
        // Invoke copies the method's out argument back into arry[1], which is read after the call;
        // a value of another type becomes null through the as cast.
        SetComparisonResult res = (SetComparisonResult)mi_Compare_R2013.Invoke(a, arry);
        resultArray = arry[1] as IntersectionResultArray;
        return res;
    }

    /// <summary>
    /// Reflection handles are shared by all calls; the 2014 set covers the comparison method, the
    /// properties read from its result and the setters used to fill each IntersectionResult.
    /// </summary>
    private static readonly MethodInfo mi_Compare_R2014;
    private static readonly object IntersectArgWithResults;
    private static readonly object IntersectArgSimple;
    private static readonly PropertyInfo pi_Compare_R2014;
    private static readonly MethodInfo mi_AsIntersectionResults_R2014;
    private static readonly PropertyInfo pi_XYZPoint_R2014;
    private static readonly PropertyInfo pi_UUnboundParam_R2014;
    private static readonly PropertyInfo pi_VUnboundParam_R2014;
    private static readonly MethodInfo mi_XYZPoint_R2014_Set;
    private static readonly MethodInfo mi_UUnboundParam_R2014_Set;
    private static readonly MethodInfo mi_Compare_R2013;

    static readonly bool IsR2014 = false;
    static readonly bool IsR2013 = false;
}
