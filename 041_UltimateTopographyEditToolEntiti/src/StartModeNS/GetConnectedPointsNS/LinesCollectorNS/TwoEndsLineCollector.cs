/*
 * Splits a list of line segments, each given as a pair of end points, into groups of segments that
 * touch end to end. Collect indexes every segment in an R-tree by the rectangle built from its two
 * ends, then keeps taking any segment still unassigned and growing a group from it with
 * FindConnectedCurve. Both methods share one set of unassigned segments, and each segment a group
 * takes is removed from it, so each segment lands in one group. The tree must be built before any
 * group is grown.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;


namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS
{
    internal class TwoEndsLineCollector : ILinesCollector
    {
        private readonly IRectangleCreator _rectangleCreator;
        /// <summary>
        /// Filled anew on each Collect call and read by FindConnectedCurve when it looks for
        /// neighbours.
        /// </summary>
        private RTree<(XYZ first, XYZ second)> _rTree;
        private const double Tolerance = 0.001;


        public TwoEndsLineCollector(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public List<List<(XYZ, XYZ)>> Collect(IList<(XYZ, XYZ)> lines)
        {
            var pieces = new List<List<(XYZ, XYZ)>>();

            // An empty input returns an empty list and builds no tree.
            if (!lines.Any())
                return pieces;


            _rTree = CreateRTree(lines);

            var testedLines = new HashSet<(XYZ, XYZ)>(lines);

            // Each pass removes at least the segment it starts from, so the loop ends.
            while (testedLines.Any())
            {
                var connectedCurve = FindConnectedCurve(testedLines).ToList();
                pieces.Add(connectedCurve);
            }

            return pieces;
        }

        private RTree<(XYZ, XYZ)> CreateRTree(IList<(XYZ, XYZ)> lines)
        {
            var rTree = new RTree<(XYZ, XYZ)>();

            foreach (var line in lines)
            {
                rTree.Add(_rectangleCreator.CreateRectangleFromPoints(new List<XYZ> { line.Item1, line.Item2 }), line);
            }

            return rTree;
        }

        /// <summary>
        /// Grows one group depth-first with a stack, starting from the first segment left in the
        /// set and removing every segment it pushes.
        /// </summary>
        private IList<(XYZ, XYZ)> FindConnectedCurve(HashSet<(XYZ, XYZ)> curveList)
        {
            var chain = new HashSet<(XYZ, XYZ)>();

            var stack = new Stack<(XYZ, XYZ)>();
            var firstCurve = curveList.First();
            stack.Push(firstCurve);
            chain.Add(firstCurve);
            curveList.Remove(firstCurve);

            while (stack.Count > 0)
            {
                var currentCurve = stack.Pop();
                chain.Add(currentCurve);
                var pointsForRectangle = new List<XYZ> { currentCurve.Item1, currentCurve.Item2 };
                var rectangle = _rectangleCreator.CreateRectangleFromPoints(pointsForRectangle);
                // The rectangle query only narrows the candidates, and segments already taken by a
                // group are dropped.
                var tempListOfPossibleConnectedCurves = _rTree.Intersects(rectangle).Where(curveList.Contains).ToList();

                // Two segments touch when any end of one lies within 1 of any end of the other,
                // e.g. (0,0,0)-(5,0,0) and (5.5,0,0)-(9,0,0), whose ends are 0.5 apart.
                var connectedCurves = tempListOfPossibleConnectedCurves.Where(possibleConnectedCurve =>
                    possibleConnectedCurve.first.DistanceTo(currentCurve.Item1) < 1 ||
                    possibleConnectedCurve.first.DistanceTo(currentCurve.Item2) < 1 ||
                    possibleConnectedCurve.second.DistanceTo(currentCurve.Item1) < 1 ||
                    possibleConnectedCurve.second.DistanceTo(currentCurve.Item2) < 1)
                    .Where(x => !chain.Contains(x)).ToList();

                foreach (var connectedCurve in connectedCurves)
                {
                    stack.Push(connectedCurve);
                    curveList.Remove(connectedCurve);
                }
            }

            return chain.ToList();
        }

    }


}
