/*
 * Removes near-duplicate points, keeping the first of each cluster in input order. Each kept point
 * is stored in an R-tree under a small box, so a new point is compared only with nearby kept
 * points, using XYZ.IsAlmostEqualTo. Distinct compares in 3D with the fixed Tolerance, while
 * DistinctXY ignores height and compares with the caller's tolerance.
 */
using System.Collections.Generic;
using RTree;
using Autodesk.Revit.DB;
using System.Linq;
using Rectangle = RTree.Rectangle;

namespace PasteCurb.Common.Comparers.RTreeXYZComparerNS;

public static class RTreeXYZComparer
{
    /// <summary>
    /// Half-width of every lookup box, and the equality tolerance used by Distinct.
    /// </summary>
    private const double Tolerance = 0.01;

    public static IList<XYZ> Distinct(IList<XYZ> points)
    {
        List<XYZ> distinctPoints = new List<XYZ>();
        RTree<XYZ> tree = new RTree<XYZ>();

        foreach (var p in points)
        {
            var rectangle = GetRectangleFromPoint(p);
            // Points that are almost equal to a point already kept, within Tolerance, are skipped.
            if (tree.Contains(rectangle).Concat(tree.Intersects(rectangle)).ToList().Any(point => point.IsAlmostEqualTo(p, Tolerance)))
                continue;

            tree.Add(rectangle, p);
            distinctPoints.Add(p);
        }

        return distinctPoints;
    }

    public static IList<XYZ> DistinctXY(IList<XYZ> points, double tolerance)
    {
        List<XYZ> distinctPoints = new List<XYZ>();
        RTree<XYZ> tree = new RTree<XYZ>();

        foreach (var p in points)
        {
            // Z is set to 0 before lookup and storage, so (1,2,5) followed by (1,2,9) keeps only
            // the first. The output holds the original point with its Z of 5, while the tree holds
            // the flattened copy.
            var currentPoint = new XYZ(p.X, p.Y, 0);
            var rectangle = GetRectangleFromPoint(currentPoint, tolerance + 0.001);
            if (tree.Contains(rectangle).Concat(tree.Intersects(rectangle)).ToList().Any(point => point.IsAlmostEqualTo(currentPoint, tolerance)))
                continue;

            tree.Add(rectangle, currentPoint);
            distinctPoints.Add(p);
        }

        return distinctPoints;
    }

    private static Rectangle GetRectangleFromPoint(XYZ point)
    {
        // The box spans Tolerance on each side of the point, and its coordinates are narrowed to
        // float for the R-tree rectangle.
        var minX = (float)(point.X - Tolerance);
        var maxX = (float)(point.X + Tolerance);
        var minY = (float)(point.Y - Tolerance);
        var maxY = (float)(point.Y + Tolerance);
        var minZ = (float)(point.Z - Tolerance);
        var maxZ = (float)(point.Z + Tolerance);
        return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
    }

    private static Rectangle GetRectangleFromPoint(XYZ point, double tolerance)
    {
        var minX = (float)(point.X - Tolerance);
        var maxX = (float)(point.X + Tolerance);
        var minY = (float)(point.Y - Tolerance);
        var maxY = (float)(point.Y + Tolerance);
        var minZ = (float)(point.Z - Tolerance);
        var maxZ = (float)(point.Z + Tolerance);
        return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
    }
}
