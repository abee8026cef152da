/*
 * Removes near-duplicate points, keeping the first point of each cluster in input order, either in
 * 3D or in XY only. Each point queries an R-tree with a small box around itself. Exact distances
 * are checked only for the candidates returned, and kept points are added to the tree.
 */
using Autodesk.Revit.DB;

using RTree;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Common {
    public static class RTreeXYZComparer {
        /// <summary>
        /// Half-width of the search box used by Distinct. It is larger than the 0.001 match
        /// distance used there.
        /// </summary>
        private static double CoordEpsilon = 0.01;

        /// <summary>
        /// A point is skipped when a kept point lies closer than 0.001. For example, (1,1,1) is
        /// dropped after (1,1,1.0005).
        /// </summary>
        public static IList<XYZ> Distinct(IList<XYZ> points) {
            var result = new List<XYZ>();
            var tree = new RTree<XYZ>();
            foreach (var point3D in points) {
                var rect = GetXYZBoundings(point3D);
                var rangeIntersectAndContains = tree.Contains(rect).Concat(tree.Intersects(rect)).ToList();
                var isTreeContainPoint = rangeIntersectAndContains.Any(p => p.DistanceTo(point3D) < 0.001);
                if (isTreeContainPoint)
                    continue;
                tree.Add(rect, point3D);
                result.Add(point3D);
            }
            return result;
        }

        /// <summary>
        /// 2D version ONLY XY
        /// </summary>
        public static IList<XYZ> DistinctXY(IList<XYZ> points, double tolerance) {
            var result = new List<XYZ>();
            var tree = new RTree<XYZ>();
            foreach (var point2DMaybeWith3D in points) {
                // Z is zeroed for comparison and for the tree, but the result keeps the original
                // point. For example, with tolerance 0.05, (0.03,0,5) is dropped after (0,0,0).
                var point2D = new XYZ(point2DMaybeWith3D.X, point2DMaybeWith3D.Y, 0);
                // The box half-width is the tolerance plus 0.001, so every point within tolerance
                // falls inside the queried box.
                var rect = GetXYZBoundings(point2D, tolerance + 0.001);
                var rangeIntersectAndContains = tree.Contains(rect).Concat(tree.Intersects(rect)).ToList();
                var isTreeContainPoint = rangeIntersectAndContains.Any(p => p.DistanceTo(point2D) < tolerance);
                if (isTreeContainPoint)
                    continue;
                tree.Add(rect, point2D);
                result.Add(point2DMaybeWith3D);
            }
            return result;
        }

        private static Rectangle GetXYZBoundings(XYZ point) {
            float x_min = (float)(point.X - CoordEpsilon);
            float x_max = (float)(point.X + CoordEpsilon);
            float y_min = (float)(point.Y - CoordEpsilon);
            float y_max = (float)(point.Y + CoordEpsilon);
            float z_min = (float)(point.Z - CoordEpsilon);
            float z_max = (float)(point.Z + CoordEpsilon);
            var result = new Rectangle(x_min, y_min, x_max, y_max, z_min, z_max);
            return result;
        }

        private static Rectangle GetXYZBoundings(XYZ point, double CoordEpsilon) {
            float x_min = (float)(point.X - CoordEpsilon);
            float x_max = (float)(point.X + CoordEpsilon);
            float y_min = (float)(point.Y - CoordEpsilon);
            float y_max = (float)(point.Y + CoordEpsilon);
            float z_min = (float)(point.Z - CoordEpsilon);
            float z_max = (float)(point.Z + CoordEpsilon);
            var result = new Rectangle(x_min, y_min, x_max, y_max, z_min, z_max);
            return result;
        }
    }
}
