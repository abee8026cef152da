/*
 * Finds the lines in one list that have no near-duplicate in a reference list. The reference lines
 * go into an R-tree built by the rectangle creator. Each checked line's rectangle queries that
 * tree, and the lines found there are tested endpoint by endpoint against a millimeter tolerance,
 * in both directions.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS
{
    internal class LineComparer : ILineComparer
    {
        private readonly IRectangleCreator _rectangleCreator;

        public LineComparer(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<Line> GetMissed(IList<Line> referenceLines, IList<Line> linesToCheck)
        {
            // The tree is built once per call, with a sixteenth of an inch passed to the rectangle
            // creator, and all checked lines are then queried against it.
            var tree = _rectangleCreator.GetTree(referenceLines.Cast<Curve>().ToList(), TopoConstants.SixteenthInch);
            return linesToCheck.Where(x => !IsAnySimilar(x, tree)).ToList();
        }

        private bool IsAnySimilar(Line line, RTree.RTree<Curve> tree)
        {
            var rectangle = _rectangleCreator.GetRectangle(line);
            // Trying the reversed copy as well lets a line drawn in the opposite direction still
            // count as similar.
            return tree.Intersects(rectangle).Any(x => AreSimilar(x as Line, line) || AreSimilar(x.CreateReversed() as Line, line));
        }

        private bool AreSimilar(Line firstLine, Line secondLine)
        {
            // Endpoints are paired by index, so this test alone depends on direction.
            return ArePointsClose(firstLine.GetEndPoint(0), secondLine.GetEndPoint(0))
                   && ArePointsClose(firstLine.GetEndPoint(1), secondLine.GetEndPoint(1));
        }

        private bool ArePointsClose(XYZ firstPoint, XYZ secondPoint)
        {
            return firstPoint.DistanceTo(secondPoint) < TopoConstants.MillimeterEpsilon;
        }
    }
}
