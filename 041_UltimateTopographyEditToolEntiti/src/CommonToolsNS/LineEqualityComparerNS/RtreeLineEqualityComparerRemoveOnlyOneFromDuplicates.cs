/*
 * Removes duplicates but keeps the first of each group, for Revit lines and for raw point pairs.
 * Each input is checked against an R-tree by its rectangle. A later input that hits a stored item
 * matching it is skipped. The result is read back from the tree over the tree's own bounds. Lines
 * match within a millimeter and point pairs within a sixteenth of an inch, in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS
{
    internal class RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates : ILineEqualityComparer
    {
        private readonly IRectangleCreator _rectangleCreator;

        public RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<Line> Distinct(IList<Line> lines)
        {
            var tree = new RTree.RTree<Line>();
            foreach (var line in lines)
            {
                var rectangle = _rectangleCreator.GetRectangle(line);
                // Only the tree is checked, so the first copy is kept and each later copy is
                // skipped.
                if (tree.Intersects(rectangle).Any(x => AreSame(x, line)))
                    continue;

                tree.Add(rectangle, line);
            }

            // Querying the tree with its own bounds returns every stored line, so the order comes
            // from the tree query and not from the input.
            return tree.Contains(tree.getBounds());
        }

        private bool AreSame(Line line1, Line line2)
        {
            var points1 = Enumerable.Range(0, 2).Select(line1.GetEndPoint).ToList();
            var points2 = Enumerable.Range(0, 2).Select(line2.GetEndPoint).ToList();
            return points1.All(x => points2.Any(y => x.DistanceTo(y) < TopoConstants.MillimeterEpsilon));
        }

        /// <summary>
        /// Pairs match when their endpoints agree in the same order or swapped, so (P, Q) equals
        /// (Q, P).
        /// </summary>
        private bool AreSame((XYZ, XYZ) first, (XYZ, XYZ) second)
        {
            return AreClose(first.Item1, second.Item1) && AreClose(first.Item2, second.Item2) ||
                   AreClose(first.Item1, second.Item2) && AreClose(first.Item2, second.Item1);
        }

        private bool AreClose(XYZ firstStartPoint, XYZ secondStartPoint)
        {
            return firstStartPoint.DistanceTo(secondStartPoint) < TopoConstants.SixteenthInch;
        }

        public IList<(XYZ, XYZ)> Distinct(IList<(XYZ, XYZ)> lines)
        {
            var tree = new RTree.RTree<(XYZ, XYZ)>();
            foreach (var line in lines)
            {
                // There is no Line to measure here, so the rectangle is built from the pair's two
                // points.
                var rectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {line.Item1, line.Item2});
                if (tree.Intersects(rectangle).Any(x => AreSame(x, line)))
                    continue;

                tree.Add(rectangle, line);
            }

            // As with lines, the result is all pairs kept in the tree.
            return tree.Contains(tree.getBounds());
        }
    }
}
