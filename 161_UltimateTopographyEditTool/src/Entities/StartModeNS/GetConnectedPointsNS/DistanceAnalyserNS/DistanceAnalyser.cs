/*
 * Finds which group of lines lies closest to a given point. Every line of every group goes into an
 * R-tree under its bounding rectangle and is tagged with the group it came from. A query point is
 * then matched against that index, and the owning group of the closest line within 1 unit is
 * returned.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS
{
    internal class DistanceAnalyser : IDistanceAnalyser
    {
        #region Fields

        private readonly IRectangleCreator _rectangleCreator;

        #endregion

        #region Ctor

        public DistanceAnalyser(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        #endregion

        #region Public

        /// <summary>
        /// Rebuilds the R-tree on every call, so the result reflects only the sets passed in this
        /// time.
        /// </summary>
        public IList<Line> GetNearestSet(
            IList<List<Line>> setOfLines,
            XYZ point)
        {
            var rTree = CreateRtree(setOfLines);
            return FindNearestSet(rTree, point);
        }

        #endregion

        #region Support methods

        private IList<Line> FindNearestSet(RTree<(Line line, List<Line> set)> rTree, XYZ point)
        {
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> { point });
            var nearest = rTree.Intersects(rectangle).ToList()
                .Where(x => x.line.Project(point)?.XYZPoint.DistanceTo(point) < 1)
                .OrderBy(x => x.line.Project(point)?.XYZPoint.DistanceTo(point) ?? double.MaxValue).FirstOrDefault().set;
            // Returns an empty list rather than null when no line lies within range.
            nearest ??= new List<Line>();
            return nearest;
        }

        private RTree<(Line line, List<Line> set)> CreateRtree(IList<List<Line>> setOfLines)
        {
            var result = new RTree<(Line line, List<Line> set)>();
            foreach (var set in setOfLines)
            {
                foreach (var line in set)
                {
                    // The tuple carries the whole set, so a hit on any single line leads back to
                    // its group.
                    result.Add(_rectangleCreator.GetRectangle(line), (line, set));
                }
            }

            return result;
        }

        #endregion
    }
}
