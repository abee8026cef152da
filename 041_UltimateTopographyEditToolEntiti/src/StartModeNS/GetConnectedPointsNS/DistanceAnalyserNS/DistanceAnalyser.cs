/*
 * Finds which of several groups of lines passes through a given point. Every line is indexed in an
 * R-tree by its bounding rectangle, together with the group it belongs to. The tree is then
 * queried with a rectangle built from the point, and the group of the closest line that the point
 * lies on is returned.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS
{
    class DistanceAnalyser : IDistanceAnalyser
    {
        private readonly IRectangleCreator _rectangleCreator;

        public DistanceAnalyser(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        /// <summary>
        /// A new R-tree is built on every call, so each call also pays for indexing all the lines.
        /// An empty input gives an empty list.
        /// </summary>
        public IList<Line> GetNearestSet(IList<List<Line>> setOfLines, XYZ point)
        {
            var rTree = CreateRtree(setOfLines);
            return FindNearestSet(rTree, point);
        }

        private IList<Line> FindNearestSet(RTree<(Line, List<Line>)> rTree, XYZ point)
        {
            var rectPoint = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {point});
            // The bounding-box query only narrows the candidates. A candidate is kept only if the
            // point's projection onto its line is closer than 10e-9, and the kept candidates are
            // then ordered by that distance.
            var set = rTree.Intersects(rectPoint).ToList()
                .Where(x =>
                {
                    var proj = x.Item1.Project(point);
                    if (proj == null)
                    {
                        return false;
                    }

                    return proj.XYZPoint.DistanceTo(point) < 10e-9;
                })
                .OrderBy(x =>
                {
                    var proj = x.Item1.Project(point);
                    if (proj == null)
                    {
                        return 1000;
                    }

                    return proj.XYZPoint.DistanceTo(point);
                }).FirstOrDefault().Item2;

            // That null becomes an empty list here, so callers never receive null.
            if (set == null)
            {
                set = new List<Line>();
            }
            return set;
        }

        private RTree<(Line, List<Line>)> CreateRtree(IList<List<Line>> setOfLines)
        {
            var rtree = new RTree<(Line, List<Line>)>();
            foreach (var setOfLine in setOfLines)
            {
                foreach (var line in setOfLine)
                {
                    // Each line is stored with its whole group, so a hit on any single line leads
                    // back to the full set.
                    rtree.Add(_rectangleCreator.GetRectangle(line), (line, setOfLine));
                }
            }

            return rtree;
        }
    }
}
