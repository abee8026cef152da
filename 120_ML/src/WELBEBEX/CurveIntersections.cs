using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WELBEBEX;

/// <summary>
/// Вспомогательные методы поиска пересечений кривых.
/// </summary>
internal static class CurveIntersections
{
    /// <summary>
    /// Возвращает первую точку пересечения кривых, если они пересекаются.
    /// </summary>
    /// <param name="first">Первая кривая.</param>
    /// <param name="second">Вторая кривая.</param>
    /// <returns>Точка пересечения или null.</returns>
    internal static XYZ GetOverlapPoint(Curve first, Curve second)
    {
        XYZ point = null;
        IntersectionResultArray results = null;
        SetComparisonResult comparison = first.Intersect(second, out results);
        // Only an Overlap result counts. Tangency, subset and equal results return null even when
        // intersection points exist.
        if (comparison == SetComparisonResult.Overlap)
        {
            if (results != null)
            {
                if (results.Size > 0)
                {
                    point = results[0].XYZPoint;
                }
            }
        }

        return point;
    }

    /// <summary>
    /// Возвращает первую точку из результатов пересечения кривых, если вторая кривая не пуста.
    /// </summary>
    /// <param name="first">Первая кривая.</param>
    /// <param name="second">Вторая кривая.</param>
    /// <returns>Точка пересечения или null.</returns>
    internal static XYZ GetIntersectionPoint(Curve first, Curve second)
    {
        XYZ point = null;
        IntersectionResultArray results = null;
        SetComparisonResult comparison = first.Intersect(second, out results);
        // This accepts every result except RightEmpty, including Disjoint and Subset, so a point
        // is returned whenever the result array has one.
        if (comparison != SetComparisonResult.RightEmpty)
        {
            if (results != null)
            {
                if (results.Size > 0)
                {
                    point = results[0].XYZPoint;
                }
            }
        }

        return point;
    }

    /// <summary>
    /// Возвращает все точки пересечения кривых вместе с параметрами.
    /// </summary>
    /// <param name="first">Первая кривая.</param>
    /// <param name="second">Вторая кривая.</param>
    /// <returns>Список точек пересечения.</returns>
    internal static List<(XYZ, double)> GetOverlapPoints(Curve first, Curve second)
    {
        var points = new List<(XYZ, double)>();
        IntersectionResultArray results = null;
        SetComparisonResult comparison = first.Intersect(second, out results);
        if (comparison == SetComparisonResult.Overlap)
        {
            if (results != null)
            {
                if (results.Size > 0)
                {
                    // Each point is paired with its intersection parameter, and an empty list
                    // means no overlap.
                    points = results
                        .Cast<IntersectionResult>()
                        .Select(result => (result.XYZPoint, result.Parameter))
                        .ToList();
                }
            }
        }

        return points;
    }
}
