/*
 * Removes lines that lie along one another. An R-tree of padded boxes supplies candidate lines,
 * and IsDublicateLine then applies the exact overlap test.
 */
using Autodesk.Revit.DB;

using RTree;

using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Common {
    public static class RTreeLineComparer {
        /// <summary>
        /// When a line overlaps lines kept earlier, those lines are removed from the result and the
        /// new line is not added, so both sides of the overlap are dropped. The earlier lines stay
        /// in the tree, so later overlapping lines are dropped too.
        /// </summary>
        public static IList<Line> Distinct(IList<Line> curveList, Document doc) {
            var tree = new RTree<Line>();
            var result = new List<Line>();
            foreach (var curve in curveList) {
                var rect = GetLineBoundings(curve);
                var rangeIntersectAndContains = tree.Contains(rect).Union(tree.Intersects(rect)).ToList();
                var resultDublicates = rangeIntersectAndContains.Where(curveFromTree => IsDublicateLine(curveFromTree, curve)).ToList();
                if (resultDublicates.Any()) {
                    result = result.Except(resultDublicates).ToList();
                    continue;
                }
                tree.Add(rect, curve);
                result.Add(curve);
            }
            return result;
        }

        /// <summary>
        /// Pads the endpoint box by 0.1 on each axis, so even axis-aligned lines get a box with
        /// volume that nearby lines can hit.
        /// </summary>
        private static Rectangle GetLineBoundings(Line curve) {
            var points = Enumerable.Range(0, 2).Select(o => curve.GetEndPoint(o)).ToList();
            var xMin = points.Min(o => o.X) - 0.1;
            var xMax = points.Max(o => o.X) + 0.1;
            var yMin = points.Min(o => o.Y) - 0.1;
            var yMax = points.Max(o => o.Y) + 0.1;
            var zMin = points.Min(o => o.Z) - 0.1;
            var zMax = points.Max(o => o.Z) + 0.1;
            var result = new Rectangle((float)xMin, (float)yMin, (float)xMax, (float)yMax, (float)zMin, (float)zMax);
            return result;
        }

        /// <summary>
        /// Удалили ЛИНИИ которые геометрически ложатся одна в другую
        /// </summary>
        private static bool IsDublicateLine(Line curveFromTree, Line curve) {
            Line longLine = (curveFromTree.Length > curve.Length) ? curveFromTree : curve;
            var shortLine = new List<Line> { curveFromTree, curve }.Except(new List<Line>() { longLine }).First();
            List<XYZ> points = Enumerable.Range(0, 2).Select(shortLine.GetEndPoint).ToList();
            var isDublicate = points.All(point => longLine.Distance(point) < 0.001);
            return isDublicate;
        }
    }
}
