/*
 * Computes where two Revit curves intersect, calling whichever Curve.Intersect overload reflection
 * found, and returns the set comparison along with an IntersectionResultArray. The public
 * Intersect uses the option-based path when hasOptionApi is set. Otherwise it uses the legacy
 * out-parameter overload if that was found, and failing both it reports Disjoint. The option path
 * turns each overlap object into an IntersectionResult through reflected setters, while the legacy
 * path reads the array the call wrote back. Every reflected member is held in a static field
 * resolved once and shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class CurveIntersection
{
    private static readonly System.Reflection.MethodInfo intersectWithOptionMethod;
    private static readonly object intersectOption;
    private static readonly System.Reflection.PropertyInfo resultProperty;
    private static readonly System.Reflection.MethodInfo getOverlapsMethod;
    private static readonly System.Reflection.PropertyInfo pointProperty;
    private static readonly System.Reflection.PropertyInfo firstParameterProperty;
    private static readonly System.Reflection.PropertyInfo secondParameterProperty;
    private static readonly System.Reflection.MethodInfo setPointMethod;
    private static readonly System.Reflection.MethodInfo setUvPointMethod;
    /// <summary>
    /// Resolved when the class initializes; it is null when Curve has no public Intersect(Curve,
    /// out IntersectionResultArray), and hasLegacyApi records that.
    /// </summary>
    private static readonly System.Reflection.MethodInfo legacyIntersectMethod = typeof(Curve).GetMethod("Intersect", new Type[] { typeof(Curve), typeof(IntersectionResultArray).MakeByRefType() });
    private static readonly bool hasOptionApi;
    private static readonly bool hasLegacyApi = legacyIntersectMethod != null;

    public static SetComparisonResult Intersect(this Curve a, Curve x, out IntersectionResultArray y)
    {
        // y stays null on the fallback path, so callers must expect a null array whenever Disjoint
        // is returned this way.
        y = null;
        bool useOptionApi = hasOptionApi;
        SetComparisonResult result;
        if (useOptionApi)
        {
            result = IntersectWithOption(a, x, out y);
        }
        else
        {
            bool useLegacyApi = hasLegacyApi;
            if (useLegacyApi)
            {
                result = IntersectLegacy(a, x, out y);
            }
            else
            {
                result = SetComparisonResult.Disjoint;
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the comparison from the returned object. A Disjoint result leaves y null, and any
    /// other result gives a fresh array, which stays empty when no overlaps enumerable comes back.
    /// </summary>
    private static SetComparisonResult IntersectWithOption(Curve a, Curve x, out IntersectionResultArray y)
    {
        y = null;
        object values = intersectWithOptionMethod.Invoke(a, new object[]
        {
            x,
            intersectOption
        });
        SetComparisonResult comparison = (SetComparisonResult)resultProperty.GetValue(values);
        bool flag = comparison == SetComparisonResult.Disjoint;
        SetComparisonResult result;
        if (flag)
        {
            result = comparison;
        }
        else
        {
            y = new IntersectionResultArray();
            System.Collections.IEnumerable overlaps = getOverlapsMethod.Invoke(values, null) as System.Collections.IEnumerable;
            bool hasOverlaps = overlaps != null;
            if (hasOverlaps)
            {
                foreach (object current in overlaps)
                {
                    XYZ point = (XYZ)pointProperty.GetValue(current);
                    // A missing parameter property yields 0.0; for example, if only the first
                    // parameter is readable and it is 2.5, the UV becomes (2.5, 0).
                    double num = ((firstParameterProperty != null) ? ((double)firstParameterProperty.GetValue(current)) : (0.0));
                    double num2 = ((secondParameterProperty != null) ? ((double)secondParameterProperty.GetValue(current)) : (0.0));
                    IntersectionResult intersectionResult = new IntersectionResult();
                    // Setter failures are swallowed, so the result is still appended with
                    // whichever values were set.
                    try
                    {
                        if (setPointMethod != null) setPointMethod.Invoke(intersectionResult, new object[] { point });
                        if (setUvPointMethod != null) setUvPointMethod.Invoke(intersectionResult, new object[] { new UV(num, num2) });
                    }
                    catch (Exception)
                    {
                    }
                    y.Append(intersectionResult);
                }
            }
            result = comparison;
        }
        return result;
    }

    private static SetComparisonResult IntersectLegacy(Curve a, Curve x, out IntersectionResultArray y)
    {
        // Reflection writes the out argument back into slot 1 of this array, which is why y is
        // read from there after the call.
        object[] array = new object[]
        {
            x,
            null
        };
        SetComparisonResult comparison = (SetComparisonResult)legacyIntersectMethod.Invoke(a, array);
        y = (array[1] as IntersectionResultArray);
        return comparison;
    }
}
