using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace CurbRampCreator.Common
{
    /// <summary>
    /// Filters the passed IList based on if the elements are duplicates (IsAlmostEqualTo).
    /// </summary>
    public static class RTreeLineComparer
    {
        /// <summary>
        /// Filters the passed IList based on if the elements are duplicates (IsAlmostEqualTo).
        /// </summary>
        /// <param name="curveList"> List of all curves. </param>
        /// <param name="doc"> Current document. </param>
        /// <returns> Distinct list of curves. </returns>
        public static IList<Line> Distinct(
            IList<Line> curveList,
            Document doc)
        {
            // initialize new RTree
            var tree = new RTree<Line>();
            var result = new List<Line>();

            foreach (var curve in curveList)
            {
                // create new Rectangle out of current line. This will be use as a form of comparing in ryRTree.
                var rect = CreateRectangle(curve);

                // Search rTree and get back a list of potential overlapping lines.
                var overLaps = tree.Contains(rect).Union(tree.Intersects(rect)).ToList();

                // Go through each overlaps and compare it with the curve in question.
                var anyOverLaps = overLaps.Where(
                    existingLine => IsNearEqual(curve, existingLine)).ToList(); ;

                // if overlaps exist, take the overlapping lines out of the result
                if (anyOverLaps.AnyAndNotNull())
                {
                    // A line that overlaps earlier lines removes them from the result, and the new
                    // line is not added either. The removed lines stay in the tree, so later lines
                    // are still checked against them.
                    result = result.Except(anyOverLaps).ToList();
                }
                else
                {
                    // Add to two containers separately.
                    tree.Add(rect, curve);
                    // Only lines added here are indexed, so later lines are compared just against
                    // lines kept so far or removed later.
                    result.Add(curve);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether both end points of the shorter curve lie on the longer curve.
        /// </summary>
        /// <param name="curve1"> Curve to check. </param>
        /// <param name="curve2"> Curve to check. </param>
        /// <returns>
        ///   <c>true</c> if [is near equal] [the specified curve1]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsNearEqual(Line curve1, Line curve2)
        {
            // figuring out which curve is longer and which is shorter.
            var longerCurve = (curve1.Length > curve2.Length) ? curve1 : curve2;
            // With equal lengths curve2 is taken as the longer, and Except by reference returns
            // curve1 as the shorter. For one line passed twice, Except leaves nothing and First
            // throws.
            var shorterCurve = (new List<Line>() { curve1, curve2}).Except(new List<Line>() { longerCurve })
                .First();

            // Get the end points if shorter curve.
            var endPointsOfShortCurve =
                Enumerable.Range(0, 2).Select(shorterCurve.GetEndPoint).ToList();

            // check each end point of shorter curve against longer curve.
            // if both ends are on the longer curve, return ot as an overlap.
            var bothEndsAreOnVertCurve =
                endPointsOfShortCurve.All(a => longerCurve.IsAlmostOverlappingPoint(a));

            // Both ends of the shorter line lying on the longer line means the shorter line is
            // contained in it, as a duplicate or as a piece of it.
            return bothEndsAreOnVertCurve;
        }

        /// <summary>
        /// Create a Rectangle out of line, for indexing in RTree.
        /// </summary>
        /// <param name="line"> Line to turn into Rectangle. </param>
        /// <returns> A rectangle representing the curve. </returns>
        private static Rectangle CreateRectangle(Line line)
        {
            var endPoints =
                Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();

            // The 0.1 padding keeps boxes of axis-aligned lines from having zero width, so
            // touching lines still intersect in the tree.
            var minX = endPoints.Min(a => a.X) - 0.1;
            var maxX = endPoints.Max(a => a.X) + 0.1;
            var minY = endPoints.Min(a => a.Y) - 0.1;
            var maxY = endPoints.Max(a => a.Y) + 0.1;
            var minZ = endPoints.Min(a => a.Z) - 0.1;
            var maxZ = endPoints.Max(a => a.Z) + 0.1;
            // The float casts lose precision at large coordinates; the padding is what keeps near
            // lines found.
            var rect = new Rectangle(
                (float)minX,
                (float)minY,
                (float)maxX,
                (float)maxY,
                (float)minZ,
                (float)maxZ);

            return rect;
        }
    }
}
