using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace ModifyTopography.Extensions
{
    /// <summary>
    /// Provides a version-agnostic wrapper for Intersect using reflection,
    /// supporting both the newer object-based API (Revit 2023+/2024/2025)
    /// and the older API with IntersectionResultArray ref parameter (Revit 2022 and earlier).
    /// </summary>
    internal static class MultiVersionCurveIntersection
    {
        // --- Reflected members for the NEW API (Revit 2023+) ---
        private static readonly MethodInfo _newIntersectMethod;
        /// <summary>
        /// Boxed enum value, parsed once here, because the enum type is only reachable through
        /// reflection.
        /// </summary>
        private static readonly object _curveIntersectResultOptionDetailedOption;
        private static readonly PropertyInfo _resultProperty;
        private static readonly MethodInfo _getOverlapsMethod;
        private static readonly PropertyInfo _pointXYZProperty;
        private static readonly MethodInfo _setXYZPointMethod;

        // --- Reflected members for the OLD API (Revit 2022 and earlier) ---
        private static readonly MethodInfo _oldIntersectMethod;

        // --- Which API branch should we use? ---
        private static readonly bool _isNewApi;
        /// <summary>
        /// Both flags stay false when neither signature is found, and UniversalIntersect then
        /// reports Disjoint.
        /// </summary>
        private static readonly bool _isOldApi;

        static MultiVersionCurveIntersection()
        {
            // --------------------------------------------------------------------
            // 1) Try to find the newer API with 'CurveIntersectResultOption'
            //    (Revit 2023, 2024, 2025, etc.)
            // --------------------------------------------------------------------
            Type curveType = typeof(Curve);
            // Resolves to null when the loaded RevitAPI assembly has no such type, which is what
            // selects the old branch.
            Type curveIntersectResultOptionType = Type.GetType(
                "Autodesk.Revit.DB.CurveIntersectResultOption, RevitAPI");

            if (curveIntersectResultOptionType != null)
            {
                _newIntersectMethod = curveType.GetMethod(
                    "Intersect",
                    new[] { curveType, curveIntersectResultOptionType });

                if (_newIntersectMethod != null)
                {
                    // Detailed is requested so that GetOverlaps carries the point data copied into
                    // each IntersectionResult.
                    _curveIntersectResultOptionDetailedOption = Enum.Parse(curveIntersectResultOptionType, "Detailed");

                    Type curveIntersectResultType = Type.GetType(
                        "Autodesk.Revit.DB.CurveIntersectResult, RevitAPI");

                    _resultProperty = curveIntersectResultType?.GetProperty("Result");
                    _getOverlapsMethod = curveIntersectResultType?.GetMethod("GetOverlaps");

                    if (_getOverlapsMethod != null)
                    {
                        // The element type is the first generic argument of the GetOverlaps return
                        // type, so a non-generic return leaves _pointXYZProperty null.
                        Type overlappingCurveType = _getOverlapsMethod
                            .ReturnType
                            .GetGenericArguments()
                            .FirstOrDefault();

                        if (overlappingCurveType != null)
                            _pointXYZProperty = overlappingCurveType.GetProperty("Point");
                    }

                    // Uses the non-public setter because IntersectionResult exposes no public way
                    // to set XYZPoint; it may be null, and the call site allows for that.
                    _setXYZPointMethod = typeof(IntersectionResult)
                        .GetProperty("XYZPoint",
                            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                        ?.GetSetMethod(true);

                    // If all the pieces are found, we treat it as the new API
                    _isNewApi = _resultProperty != null
                                && _getOverlapsMethod != null;
                }
            }

            // If not new API, try old API signature:
            // SetComparisonResult Intersect(Curve other, out IntersectionResultArray results)
            // --------------------------------------------------------------------
            if (_isNewApi) return; // if new API found, skip old approach

            // Matched as a by-ref parameter type, since the out parameter is only found through
            // MakeByRefType.
            _oldIntersectMethod = curveType.GetMethod(
                "Intersect",
                new[] { curveType, typeof(IntersectionResultArray).MakeByRefType() }
            );

            if (_oldIntersectMethod != null)
                _isOldApi = true;
        }

        /// <summary>
        /// Version-agnostic call to Curve.Intersect. 
        /// Returns the SetComparisonResult, and writes the intersection points into 'intersectionResultArray' if any were returned.
        /// </summary>
        public static SetComparisonResult UniversalIntersect(
            this Curve curve1,
            Curve curve2,
            out IntersectionResultArray intersectionResultArray)
        {
            // Every path must assign the out parameter, so it starts null and stays null when no
            // API was found.
            intersectionResultArray = null;

            // 1) NEW API (2023+)
            if (_isNewApi)
            {
                return InvokeNewApi(curve1, curve2, out intersectionResultArray);
            }
            // 2) OLD API (2022 and earlier)
            else if (_isOldApi)
            {
                return InvokeOldApi(curve1, curve2, out intersectionResultArray);
            }

            // With no usable Intersect signature, the curves are reported as not touching rather
            // than throwing.
            return SetComparisonResult.Disjoint;
        }

        private static SetComparisonResult InvokeNewApi(
            Curve curve1,
            Curve curve2,
            out IntersectionResultArray results)
        {
            results = null;

            // Exceptions thrown inside Intersect arrive wrapped in TargetInvocationException.
            object curveIntersectResult = _newIntersectMethod.Invoke(
                curve1, new object[] { curve2, _curveIntersectResultOptionDetailedOption });

            // get "Result" property:
            SetComparisonResult result = (SetComparisonResult)_resultProperty.GetValue(curveIntersectResult);

            // If disjoint, no intersections
            if (result == SetComparisonResult.Disjoint)
                return result;

            // else build IntersectionResultArray from .GetOverlaps()
            results = new IntersectionResultArray();

            // A null or non-enumerable return still yields an empty array, not null, for a
            // non-disjoint result.
            var overlaps = _getOverlapsMethod.Invoke(curveIntersectResult, null) as IEnumerable;
            if (overlaps != null)
            {
                foreach (var intersection in overlaps)
                {
                    // This assumes _pointXYZProperty was found; the new branch is enabled without
                    // checking it.
                    var point = (XYZ)_pointXYZProperty.GetValue(intersection);

                    var intersectionResult = new IntersectionResult();
                    // A failed setter call leaves an IntersectionResult with no point, and it is
                    // still appended.
                    try
                    {
                        _setXYZPointMethod?.Invoke(
                            intersectionResult,
                            new object[] { point });
                    }
                    catch (Exception)
                    {
                    }

                    if (intersectionResult is not null)
                        results.Append(intersectionResult);
                }
            }

            return result;
        }

        private static SetComparisonResult InvokeOldApi(
            Curve curve1,
            Curve curve2,
            out IntersectionResultArray results)
        {
            // Reflection writes the out value back into this argument array, so index 1 must be
            // read after Invoke.
            object[] oldArgs = new object[] { curve2, null };
            SetComparisonResult resultOld = (SetComparisonResult)_oldIntersectMethod.Invoke(curve1, oldArgs);

            results = oldArgs[1] as IntersectionResultArray; // out param is index 1
            return resultOld;
        }
    }
}
