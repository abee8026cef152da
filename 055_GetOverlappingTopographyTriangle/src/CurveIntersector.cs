#region Namespaces

using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;

#endregion

internal static class CurveIntersector
{
    /// <summary>
    /// These cached members are filled by the static constructor; the two flags choose which of
    /// them the calls below use.
    /// </summary>
    private static readonly MethodInfo _intersect;
    private static readonly object _intersectNone;
    private static readonly PropertyInfo _resultType;
    private static readonly MethodInfo _resultPoints;
    private static readonly PropertyInfo _resultPoint;
    private static readonly MethodInfo _setParam;
    private static readonly MethodInfo _intersectLegacy;
    private static readonly bool _useDelegate;
    private static readonly bool _useReflection;

    /// <summary>
    /// Looks the host's intersection call up once: the newer Intersect(Curve,
    /// CurveIntersectResultOption), asked for the detailed result with its points, when the host
    /// has it; the older Intersect(Curve, out IntersectionResultArray) otherwise.
    /// </summary>
    static CurveIntersector()
    {
        var curveType = typeof(Curve);
        var optionType = curveType.Assembly.GetType("Autodesk.Revit.DB.CurveIntersectResultOption");
        _intersect = optionType == null ? null : curveType.GetMethod("Intersect", new[] { typeof(Curve), optionType });
        if (_intersect != null)
        {
            _intersectNone = Enum.Parse(optionType, "Detailed");
            _resultType = _intersect.ReturnType.GetProperty("Result");
            _resultPoints = _intersect.ReturnType.GetMethod("GetOverlaps");
            _resultPoint = curveType.Assembly.GetType("Autodesk.Revit.DB.CurveOverlapPoint")?.GetProperty("Point");
            _setParam = typeof(IntersectionResult).GetProperty("XYZPoint")?.GetSetMethod();
            _useDelegate = _resultType != null && _resultPoints != null && _resultPoint != null;
        }
        _intersectLegacy = curveType.GetMethod("Intersect", new[] { typeof(Curve), typeof(IntersectionResultArray).MakeByRefType() });
        _useReflection = _intersectLegacy != null;
    }

    /// <summary>
    /// Determines whether or not the source curve intersects the target curve.
    /// </summary>
    /// <param name="curve0">The source curve on which this method looks for an
    /// intersection against target curve.</param>
    /// <param name="curve1">The target curve against which this test looks
    /// for an intersection by the source curve.</param>
    /// <param name="result">The Autodesk.Revit.DB.IntersectionResultArray
    /// returned by the Autodesk.Revit.DB.Curve.Intersect
    /// method.</param>
    /// <returns>The
    /// Autodesk.Revit.DB.SetComparisonResult
    /// returned by
    /// the
    /// Autodesk.Revit.DB.Curve.Intersect
    /// method.</returns>

    public static SetComparisonResult Intersect(this Curve curve0, Curve curve1, out IntersectionResultArray result)
    {
        // The out parameter has to be assigned on every path, including the disjoint fallback
        // taken when neither flag is set.
        result = null;

        // When neither call path is enabled the curves are reported as disjoint, with a null
        // result.
        return _useDelegate
          ? Intersect_(curve0, curve1, out result)
          : _useReflection
            ? Reflect_(curve0, curve1, out result)
            : SetComparisonResult.Disjoint;
    }

    static SetComparisonResult Intersect_(
      Curve @this, Curve that, out IntersectionResultArray results)
    {
        results = null;

        // The curve is passed as the first argument with a stored option value as the second, and
        // the returned object holds both the comparison kind and the points.
        var rtn = _intersect.Invoke(@this, new[] { that, _intersectNone });
        var scr = (SetComparisonResult)_resultType.GetValue(rtn);

        // Points are read only when the curves are not disjoint; a disjoint answer leaves the
        // result null.
        if (scr != SetComparisonResult.Disjoint)
        {
            results = new IntersectionResultArray();

            if (_resultPoints.Invoke(rtn, null) is IEnumerable result_points)
            {
                foreach (object p in result_points)
                {
                    var xyz = (XYZ)_resultPoint.GetValue(p);
                    var ir = new IntersectionResult();

                    // Setting the point may fail or be unavailable, and the entry is then appended
                    // without its point, so the count still matches the number of hits.
                    try { _setParam?.Invoke(ir, new object[] { xyz }); }
                    catch (Exception) { }

                    if (ir != null)
                    {
                        results.Append(ir);
                    }
                }
            }
        }

        return scr;
    }

    static SetComparisonResult Reflect_(
      Curve this_, Curve that, out IntersectionResultArray results)
    {
        // The second slot receives the out argument of the invoked method, so it is read back from
        // the array after the call.
        object[] parameters = { that, null };

        var result = (SetComparisonResult)_intersectLegacy
          .Invoke(this_, parameters);

        results = parameters[1] as IntersectionResultArray;

        return result;
    }
}
