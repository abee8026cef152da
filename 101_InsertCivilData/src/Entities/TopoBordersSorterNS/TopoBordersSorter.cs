/*
 * Orders closed boundary loops of lines by how deeply each sits inside the others. Sort builds one
 * spatial index per loop, then for every loop counts the other loops whose interior holds that
 * loop's first start point. Containment is tested by a bounding-box check and then a horizontal
 * ray whose deduplicated crossings are checked for odd parity. Loops that are empty, or that are
 * still not closed after gaps between consecutive lines are bridged, are dropped, and the rest
 * come back deepest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.RectangleCreatorNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using RTree;
using Rectangle = RTree.Rectangle; // the spatial index's box, not the host's Rectangle

namespace InsertCivilData.Entities.TopoBordersSorterNS
{
    internal class TopoBordersSorter : ITopoBordersSorter
    {
        private readonly IRectangleCreator _rectangleCreator;
        private readonly IRTreeXYZComparer _comparer;

        public TopoBordersSorter(IRectangleCreator rectangleCreator, IRTreeXYZComparer comparer)
        {
            _rectangleCreator = rectangleCreator;
            _comparer = comparer;
        }

        public IList<TopoBorder> Sort(IList<List<Line>> setOfBorders)
        {
            var response = new List<TopoBorder>();
            List<Line> set, clearSet;
            int levelOfNesting;
            var genSetOfBorders = setOfBorders.Select(CreateRTree).ToList();
            for (var i = 0; i < setOfBorders.Count; i++)
            {
                set = setOfBorders[i];
                var trees = genSetOfBorders.Where((x, j) => i != j).ToList();
                // Example: if loop A encloses B and B encloses C, C's point lies inside A and B,
                // giving 2; B gives 1 and A gives 0, so the descending sort returns C, B, A. The
                // value -1 only comes from an empty loop.
                levelOfNesting = GetLevelOfNesting(set, trees);
                if (levelOfNesting == -1)
                {
                    continue;
                }

                clearSet = MergeEnds(set);
                if (!CheckSet(clearSet))
                {
                    continue;
                }

                var topoBorder = new TopoBorder(clearSet, levelOfNesting);
                response.Add(topoBorder);
            }

            return response.OrderByDescending(x => x.NestingLevel).ToList();
        }

        private bool CheckSet(List<Line> finSet)
        {
            try
            {
                // Any exception while building the loop counts as not closed, so that loop is
                // skipped and the sort still finishes.
                return !CurveLoop.Create(finSet.Cast<Curve>().ToList()).IsOpen();
            }
            catch
            {
                return false;
            }
        }

        private RTree<Line> CreateRTree(List<Line> set)
        {
            var response = new RTree<Line>();
            foreach (var curve in set)
            {
                var rectangle = _rectangleCreator.GetRectangleFromCurve(curve, 0.01);
                response.Add(rectangle, curve);
            }

            return response;
        }

        private int GetLevelOfNesting(List<Line> set, List<RTree<Line>> trees)
        {
            // Only the first line's start point stands for the whole loop, so the count reflects
            // where that one point falls.
            var checkPoint = set.FirstOrDefault()?.GetEndPoint(0);
            if (checkPoint == null)
            {
                return -1;
            }

            return trees.Count(x => IsContainPoint(x, checkPoint));
        }

        private bool IsContainPoint(RTree<Line> rTree, XYZ checkPoint)
        {
            if (!CheckIsPointInsideRectangle(rTree, checkPoint))
            {
                return false;
            }

            return CheckIsInsideByRay(rTree, checkPoint);
        }

        private bool CheckIsPointInsideRectangle(RTree<Line> rTree, XYZ point)
        {
            var bounds = rTree.getBounds();
            var minX = bounds.get(0).Value.min;
            var maxX = bounds.get(0).Value.max;
            var minY = bounds.get(1).Value.min;
            var maxY = bounds.get(1).Value.max;
            // Strict comparisons treat a point exactly on the box edge as outside. Trees whose
            // bounds cannot hold the point are rejected here before any exact intersection work.
            return point.X > minX && point.X < maxX && point.Y > minY && point.Y < maxY;
        }

        private bool CheckIsInsideByRay(RTree<Line> rTree, XYZ point)
        {
            var boundingBox = rTree.getBounds();
            var nextPoint = GetNextPoint(boundingBox, point);
            var checkLine = Line.CreateBound(point, nextPoint);
            var checkLineRect = _rectangleCreator.GetRectangleFromCurve(checkLine, 0.01);

            // Only lines whose indexed boxes overlap the ray's box are intersected exactly, and
            // lines the ray misses give null and are removed. Hits within 1e-5 are merged, so a
            // ray through the shared vertex of two adjacent lines counts once; an odd count means
            // inside.
            var checkPointList = rTree.Intersects(checkLineRect).ToList();
            var interPointList = checkPointList
                .Select(s => GetInterPoint(s, checkLine))
                .Where(x => x != null)
                .ToList();

            var comparer = _comparer.InitialiseAndDistinct(interPointList, 1e-05, false);
            return comparer.Count % 2 == 1;
        }

        private XYZ GetInterPoint(Line line, Line checkLine)
        {
            return global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(line, checkLine).FirstOrDefault();
        }

        private XYZ GetNextPoint(Rectangle rectangle, XYZ point)
        {
            const float offset = 10f;

            var minX = rectangle.get(0).Value.min;
            var maxX = rectangle.get(0).Value.max;

            // Callers have already required point.X to exceed minX, so the ray here always ends 10
            // units left of the loop's bounds and leaves the loop.
            return point.X < minX
                ? new XYZ(maxX + offset, point.Y, point.Z)
                : new XYZ(minX - offset, point.Y, point.Z);
        }

        /// <summary>
        /// When a line's end is 1e-5 or more from the next line's start, with the last line
        /// wrapping to the first, that line is replaced by one from its own start to that next
        /// start. Starts never change. Example: (0,0)-(5,0) followed by (5.1,0)-(5,5) becomes
        /// (0,0)-(5.1,0).
        /// </summary>
        private List<Line> MergeEnds(IList<Line> lines)
        {
            var response = new List<Line>(lines);
            if (lines.Count < 2)
            {
                return lines.ToList();
            }

            for (var i = 0; i < response.Count; i++)
            {
                var curve = response[i];
                var curEndPoint = curve.GetEndPoint(1);
                var nextInd = i == response.Count - 1 ? 0 : i + 1;
                var nextStartPoint = response[nextInd].GetEndPoint(0);
                if (nextStartPoint.DistanceTo(curEndPoint) < 0.00001)
                {
                    continue;
                }

                var bound = Line.CreateBound(curve.GetEndPoint(0), nextStartPoint);
                response[i] = bound;
            }

            return response;
        }
    }
}
