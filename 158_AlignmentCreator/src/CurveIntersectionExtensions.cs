/*
 * Intersects two Revit curves through whichever intersection method is available, calling it by
 * reflection so one code path serves either API shape. Intersect picks a route from two static
 * flags. The geometry-API route invokes a method that returns a result object, reads its
 * comparison kind, and turns each point it lists into an IntersectionResult. The other route
 * invokes a method that fills an out array. Every call shares the reflected members held in the
 * static read-only fields.
 */
using Autodesk.Revit.DB;

using System;
using System.Reflection;

internal static class CurveIntersectionExtensions
{
    /// <summary>
    /// Invoked on the first curve with the intersecting curve and _intersectionApproachGeometryApi
    /// as its two arguments; the object it returns is what the other geometry-API members read.
    /// </summary>
    private static readonly MethodInfo _geometryApiMethod;

    private static readonly object _intersectionApproachGeometryApi;

    /// <summary>
    /// Read on the returned result object to get its SetComparisonResult.
    /// </summary>
    private static readonly PropertyInfo _intersectResultGeometryApi;

    /// <summary>
    /// Invoked with no arguments on the result object; its return is enumerated as the list of
    /// intersection items.
    /// </summary>
    private static readonly MethodInfo _resultsGeometryApi;

    /// <summary>
    /// Read on each listed item to obtain its XYZ point.
    /// </summary>
    private static readonly PropertyInfo _intersectPointGeometryApi;

    /// <summary>
    /// Invoked on a fresh IntersectionResult to store that point; when this field is null, the
    /// null-conditional call skips the store.
    /// </summary>
    private static readonly MethodInfo _setPointIntersectionResult;

    /// <summary>
    /// Takes the intersecting curve plus an out slot for the result array.
    /// </summary>
    private static readonly MethodInfo _intersectWithRevitMethod;

    private static readonly bool _isUseAbstractRevitApi;

    private static readonly bool _isUseGeometryApi;

    /// <summary>
    /// Пересечение кривых доступным способом API.
    /// </summary>
    /// <param name="curve">кривая.</param>
    /// <param name="intersectingCurve">кривая пересечения.</param>
    /// <param name="results">результат пересечения.</param>
    /// <returns>Результат сравнения.</returns>
    public static SetComparisonResult Intersect(this Curve curve, Curve intersectingCurve, out IntersectionResultArray results)
    {
        results = null;
        // The geometry-API flag is tested first, so it takes priority when both flags are true.
        bool flag = _isUseGeometryApi;
        SetComparisonResult result;
        if (flag)
        {
            result = IntersectWithGeometryApi(curve, intersectingCurve, out results);
        }
        else
        {
            bool flag2 = _isUseAbstractRevitApi;
            if (flag2)
            {
                result = IntersectWithAbstractRevitApi(curve, intersectingCurve, out results);
            }
            else
            {
                // With neither route available, results stays null and the curves are reported as
                // disjoint.
                result = SetComparisonResult.Disjoint;
            }
        }
        return result;
    }

    /// <summary>
    /// Пересечение.
    /// </summary>
    /// <param name="curve">кривая.</param>
    /// <param name="intersectingCurve">пересекающая линия.</param>
    /// <param name="results">результат пересечения.</param>
    /// <returns>Пересечение.</returns>
    private static SetComparisonResult IntersectWithGeometryApi(Curve curve, Curve intersectingCurve, out IntersectionResultArray results)
    {
        results = null;
        object obj = _geometryApiMethod.Invoke(curve, new object[2] { intersectingCurve, _intersectionApproachGeometryApi });
        SetComparisonResult value = (SetComparisonResult)_intersectResultGeometryApi.GetValue(obj);
        SetComparisonResult result2;
        // A disjoint result returns early, leaving results null rather than an empty array.
        bool flag = value == SetComparisonResult.Disjoint;
        if (flag)
        {
            result2 = value;
        }
        else
        {
            results = new IntersectionResultArray();
            // If the call does not return an IEnumerable, results is still a new, empty array.
            System.Collections.IEnumerable enumerable = _resultsGeometryApi.Invoke(obj, null) as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    XYZ p = (XYZ)_intersectPointGeometryApi.GetValue(item);
                    IntersectionResult intersectionResult = new IntersectionResult();
                    try
                    {
                        // If storing the point throws, the exception is swallowed and the result
                        // is still appended, without that point.
                        _setPointIntersectionResult?.Invoke(intersectionResult, new object[] { p });
                    }
                    catch (Exception)
                    {
                    }
                    if (intersectionResult != null)
                    {
                        results.Append(intersectionResult);
                    }
                }
            }
            result2 = value;
        }
        return result2;
    }

    /// <summary>
    /// пересечение абстрактного
    /// </summary>
    /// <param name="curve">кривая</param>
    /// <param name="intersectingCurve">пересечение кривая</param>
    /// <param name="results">результат</param>
    /// <returns></returns>
    private static SetComparisonResult IntersectWithAbstractRevitApi(Curve curve, Curve intersectingCurve, out IntersectionResultArray results)
    {
        // Reflection writes an out parameter's value back into the argument array, so slot 1
        // starts as null and is read after the call.
        object[] arguments = new object[2] { intersectingCurve, null };
        SetComparisonResult result = (SetComparisonResult)_intersectWithRevitMethod.Invoke(curve, arguments);
        // The 'as' cast yields null when the method leaves no IntersectionResultArray in that
        // slot.
        results = arguments[1] as IntersectionResultArray;
        return result;
    }
}
