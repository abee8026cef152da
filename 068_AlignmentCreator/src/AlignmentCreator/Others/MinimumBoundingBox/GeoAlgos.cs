using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Others.MinimumBoundingBox;

/// <summary>
/// Plane algorithms on Vector2d points.
/// </summary>
public static class GeoAlgos
{
    private const double Epsilon = 1e-9;

    public static bool IsDoubleEqual(double a, double b)
    {
        return Math.Abs(a - b) < Epsilon;
    }

    /// <summary>
    /// Andrew's monotone chain: the hull's corners counterclockwise from the lowest-leftmost point,
    /// without collinear points and without repeating the first one; fewer than three distinct
    /// points come back as they are.
    /// </summary>
    public static Vector2d[] MonotoneChainConvexHull(Vector2d[] points)
    {
        var sorted = points.Distinct().OrderBy(p => p).ToArray();
        if (sorted.Length < 3) return sorted;

        var hull = new List<Vector2d>();
        foreach (var pass in new[] { sorted, sorted.Reverse().ToArray() })
        {
            var start = hull.Count;
            foreach (var p in pass)
            {
                while (hull.Count >= start + 2 && (hull[hull.Count - 1] - hull[hull.Count - 2]).Cross(p - hull[hull.Count - 2]) <= Epsilon)
                    hull.RemoveAt(hull.Count - 1);
                hull.Add(p);
            }
            hull.RemoveAt(hull.Count - 1);
        }

        return hull.ToArray();
    }
}
