/*
 * Geometric helpers for the Graham scan: turn direction from a cross product, and squared
 * distance.
 */
using System;
using System.Windows;

namespace MeshProcessing.Algorithms.GrahamScanNS;

public static class PointExtensions
{
    public static int Orientation(this Point root, Point q, Point r)
    {
        double value = (q.Y - root.Y) * (r.X - q.X) - (q.X - root.X) * (r.Y - q.Y);
        // Near-zero cross products within 1e-09 count as collinear and return 0; positive values
        // return 1, negative values return 2.
        if (Math.Abs(value) < 1e-09)
        {
            return 0;
        }

        return value > 0d ? 1 : 2;
    }

    /// <summary>
    /// Returns the squared distance with no square root, which leaves any ordering by distance
    /// unchanged.
    /// </summary>
    public static double DistanceTo(this Point source, Point target)
    {
        return (source.X - target.X) * (source.X - target.X) + (source.Y - target.Y) * (source.Y - target.Y);
    }
}
