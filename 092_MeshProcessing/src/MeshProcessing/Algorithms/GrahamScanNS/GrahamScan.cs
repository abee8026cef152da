/*
 * Computes a 2D convex hull with the Graham scan. Points are sorted by X and then Y, and the first
 * becomes the root. The rest are ordered by angle around the root with RootPointComparer. A stack
 * then keeps only points that make an orientation-2 turn, and that stack is returned as the hull.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MeshProcessing.Algorithms.GrahamScanNS;

public static class GrahamScan
{
    public static Stack<Point> Process(IList<Point> points)
    {
        // Fewer than three points give an empty stack, not a partial hull.
        if (points.Count < 3)
        {
            return new Stack<Point>();
        }

        Point[] sorted = points.OrderBy(static p => p.X)
            .ThenBy(static p => p.Y)
            .ToArray();
        Point root = sorted.First();
        sorted = sorted.Skip(1)
            .OrderBy(static p => p, new RootPointComparer(root))
            .ToArray();
        points = new[] {root}.Concat(sorted).ToArray();

        Stack<Point> hull = new();
        hull.Push(points[0]);
        hull.Push(points[1]);
        hull.Push(points[2]);

        for (int index = 3; index < points.Count; index++)
        {
            // Pops while the last two hull points and the new point do not make an orientation-2
            // turn, so collinear points are dropped too; the Count guard keeps NextToTop from
            // running on a single item.
            while (hull.Count > 1 && hull.NextToTop().Orientation(hull.Peek(), points[index]) != 2)
            {
                hull.Pop();
            }

            hull.Push(points[index]);
        }

        return hull;
    }
}
