/*
 * Drops near-duplicate points from a list while keeping the first-seen order. Each kept point is
 * stored in an R-tree under a small box around it, so a new point is tested only against kept
 * points whose boxes meet its own box, and then by exact distance. Distinct compares in 3D with
 * the fixed 0.01 tolerance. DistinctXY compares the points flattened to Z = 0 with the caller's
 * tolerance, but returns the original points. Each call builds its own tree, so calls share no
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;

namespace PasteCurb.Common.Comparers.RTreeXYZComparerNS
{
    public static class RTreeXYZComparer
    {
        private static double DefaultTolerance = 0.01;
        public static IList<XYZ> Distinct(IList<XYZ> points)
        {
            var result = new List<XYZ>();
            var tree = new RTree<XYZ>();
            foreach (var point in points)
            {
                var rectangle = GetRectangle(point);
                // Candidates are the kept points whose boxes contain or intersect this point's
                // box, and the point is kept only if none of them is within tolerance. For
                // example, after (0,0,0) is kept, (0.005,0,0) is dropped and (0.05,0,0) is kept.
                if(!tree.Contains(rectangle).Concat(tree.Intersects(rectangle)).ToList().Any(p => p.DistanceTo(point) < DefaultTolerance))
                {
                    tree.Add(rectangle, point);
                    result.Add(point);
                }
            }
            return result;
        }

        public static IList<XYZ> DistinctXY(IList<XYZ> points, double tolerance)
        {
            var result = new List<XYZ>();
            var tree = new RTree<XYZ>();
            foreach (var point in points)
            {
                var projPoint = new XYZ(point.X, point.Y, 0);
                // The box half-size is tolerance plus 0.001, so the boxes of two points just under
                // tolerance apart still overlap after the coordinates are cast to float.
                var rectangle = GetRectangle(projPoint, tolerance + 0.001);
                if (!tree.Contains(rectangle).Concat(tree.Intersects(rectangle)).ToList().Any(p => p.DistanceTo(projPoint) < tolerance))
                {
                    tree.Add(rectangle, projPoint);
                    // The tree holds the flattened point for later comparisons, but the result
                    // gets the original point with its Z.
                    result.Add(point);
                }
            }

            return result;
        }

        private static RTree.Rectangle GetRectangle(XYZ point)
        {
            // The corners are cast to float, as RTree.Rectangle takes them, so they lose precision
            // for large coordinates.
            float x0 = (float)(point.X - DefaultTolerance), x1 = (float)(point.X + DefaultTolerance),
                y0 = (float)(point.Y - DefaultTolerance), y1 = (float)(point.Y + DefaultTolerance),
                z0 = (float)(point.Z - DefaultTolerance), z1 = (float)(point.Z + DefaultTolerance);
            return new RTree.Rectangle(x0, y0, x1, y1, z0, z1);
        }

        private static RTree.Rectangle GetRectangle(XYZ point, double offset)
        {
            float x0 = (float)(point.X - offset), x1 = (float)(point.X + offset),
                y0 = (float)(point.Y - offset), y1 = (float)(point.Y + offset),
                z0 = (float)(point.Z - offset), z1 = (float)(point.Z + offset);
            return new RTree.Rectangle(x0, y0, x1, y1, z0, z1);
        }
    }
}
