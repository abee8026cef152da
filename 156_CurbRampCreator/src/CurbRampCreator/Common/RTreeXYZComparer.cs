using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace CurbRampCreator.Common
{
    /// <summary>
    /// Compares and filters based on RTree an a tolerance.
    /// </summary>
    public static class RTreeXYZComparer
    {
        /// <summary>
        /// The default tolerance is in Revit internal units. It sizes both the search box and the
        /// equality test.
        /// </summary>
        private static double tolerance = .01;

        /// <summary>
        /// Filters the passed IList compared against itself and only if
        /// they are near equal. Depending on tolerance value.
        /// </summary>
        /// <param name="points"> List of all points. </param>
        /// <returns> Distinct list of points. </returns>
        public static IList<XYZ> Distinct(
            IList<XYZ> points)
        {
            // initialize new RTree
            var tree = new RTree<XYZ>();
            var result = new List<XYZ>();

            // The first point of each near-equal group wins; input order decides which point is
            // kept.
            foreach (var point in points)
            {
                // create new Rectangle out of current point. This will be use as a form of comparing in ryRTree.
                var rect = CreateRectangle(point);

                // Search rTree and get back a list of potential overlapping points.
                var overLaps = tree.Contains(rect).Concat(tree.Intersects(rect)).ToList();

                // Go through each overlaps and compare it with the point in question.
                var anyOverLaps = overLaps.Any(
                    existingPt => point.IsAlmostEqualTo(existingPt, tolerance));

                // if a near equal point already exists, skip this one
                if (anyOverLaps)
                {
                    // Unlike the line version, a duplicate is skipped and the point already kept
                    // is not removed.
                    continue;
                }
                
                // Add to two containers separately.
                tree.Add(rect, point);
                result.Add(point);
                
            }

            return result;
        }

        /// <summary>
        /// Filters the passed IList compared against itself and only if
        /// they are near equal. Depending on tolerance value.
        /// </summary>
        /// <param name="points"> List of all points. </param>
        /// <param name="tolerance"> Depending on XY. </param>
        /// <returns> Distinct list of points. </returns>
        public static IList<XYZ> DistinctXY(
            IList<XYZ> points, double tolerance)
        {
            // initialize new RTree
            var tree = new RTree<XYZ>();
            var result = new List<XYZ>();

            foreach (var point in points)
            {
                // Z is flattened to 0 so points stacked vertically count as duplicates.
                var pt = new XYZ(point.X, point.Y, 0 );
                // create new Rectangle out of current point. This will be use as a form of comparing in ryRTree.
                var rect = CreateRectangle(pt, tolerance + 0.001);

                // Search rTree and get back a list of potential overlapping points.
                var overLaps = tree.Contains(rect).Concat(tree.Intersects(rect)).ToList();

                var anyOverLaps = overLaps.Any(
                    existingPt => pt.IsAlmostEqualTo(existingPt, tolerance));

                // if a near equal point already exists, skip this one
                if (anyOverLaps)
                {
                    continue;
                }
                
                // Add to two containers separately.
                tree.Add(rect, pt);
                result.Add(point);
            }

            return result;
        }

        /// <summary>
        /// Create a Rectangle out of a point, for indexing in RTree.
        /// </summary>
        /// <param name="point"> Point to turn into Rectangle. </param>
        /// <returns> A rectangle representing the point. </returns>
        private static Rectangle CreateRectangle(XYZ point)
        {
            var minX = (float)(point.X - tolerance);
            var maxX = (float)(point.X + tolerance);
            var minY = (float)(point.Y - tolerance);
            var maxY = (float)(point.Y + tolerance);
            var minZ = (float)(point.Z - tolerance);
            var maxZ = (float)(point.Z + tolerance);
            
            var rect = new Rectangle(
                minX,
                minY,
                maxX,
                maxY,
                minZ,
                maxZ);

            return rect;
        }

        /// <summary>
        /// Create a Rectangle out of a point, for indexing in RTree.
        /// </summary>
        /// <param name="point"> Point to turn into Rectangle. </param>
        /// <param name="tolerance"> Custom tolerance. </param>
        /// <returns> A rectangle representing the point. </returns>
        private static Rectangle CreateRectangle(XYZ point, double tolerance)
        {
            var minX = (float)(point.X - tolerance);
            var maxX = (float)(point.X + tolerance);
            var minY = (float)(point.Y - tolerance);
            var maxY = (float)(point.Y + tolerance);
            var minZ = (float)(point.Z - tolerance);
            var maxZ = (float)(point.Z + tolerance);
            
            var rect = new Rectangle(
                minX,
                minY,
                maxX,
                maxY,
                minZ,
                maxZ);

            return rect;
        }
    }
}
