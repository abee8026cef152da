/*
 * Keeps only the lines that have no duplicate in the input. When a line matches an earlier one,
 * both are dropped rather than one kept. Lines that stay are indexed in an R-tree by their
 * rectangles, so each new line is compared only with lines its rectangle reaches. Two lines are
 * the same when each endpoint of one lies within a millimeter of some endpoint of the other,
 * whatever their direction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS
{
    internal class RtreeLineEqualityComparer : ILineEqualityComparer
    {
        private readonly IRectangleCreator _rectangleCreator;

        public RtreeLineEqualityComparer(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<Line> Distinct(IList<Line> lines)
        {
            var uniquePairs = new HashSet<Line>();
            var tree = new RTree.RTree<Line>();
            foreach (var line in lines)
            {
                var rectangle = _rectangleCreator.GetRectangle(line);
                var intersectedLines = tree.Contains(rectangle)
                    .Union(tree.Intersects(rectangle))
                    .ToList()
                    .Where(x => AreSame(x, line))
                    .ToList();

                // Matched lines leave the result set but stay in the tree, so a third copy still
                // finds them and is dropped too. For example, input A, reversed A, B yields only
                // B.
                if (intersectedLines.Any())
                {
                    foreach (var intersectedLine in intersectedLines)
                        uniquePairs.Remove(intersectedLine);
                    continue;
                }

                uniquePairs.Add(line);
                tree.Add(rectangle, line);
            }

            return uniquePairs.ToList();
        }

        private bool AreSame(Line line1, Line line2)
        {
            var points1 = Enumerable.Range(0, 2).Select(line1.GetEndPoint).ToList();
            var points2 = Enumerable.Range(0, 2).Select(line2.GetEndPoint).ToList();
            // The test is direction-free: (P, Q) matches (Q, P).
            return points1.All(x => points2.Any(y => x.DistanceTo(y) < TopoConstants.MillimeterEpsilon));
        }
    }
}
