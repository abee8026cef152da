/*
 * Gathers both endpoints of every line from the main set and the processed set into one point
 * list. It then indexes those points in an R-tree that the rectangle creator builds with the Extra
 * rectangle size. The document is stored in a field, and the caller gets a newly created line
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.OverlayLinesDeleterNS
{
    internal class OverlayLinesDeleter : IOverlayLinesDeleter
    {
        private readonly IRectangleCreator _rectangleCreator;
        private Document _doc;
        public OverlayLinesDeleter(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }
        public IList<Line> Delete(Document doc, IList<Line> mainLines, IList<Line> liesToProceed)
        {
            Init(doc);
            var allLines = mainLines.Concat(liesToProceed).ToList();
            var allPoints = CollectAllPoints(allLines);
            var tree = CreateTree(allPoints);
            return new List<Line>();
        }

        private RTree<XYZ> CreateTree(IList<XYZ> points)
        {
            return _rectangleCreator.GetTree(points, RectangleSize.Extra);
        }

        private IList<XYZ> CollectAllPoints(List<Line> allLines)
        {
            // Each line gives two points, start (index 0) then end (index 1), so three lines give
            // six points; endpoints shared by lines are not merged.
            return allLines.SelectMany(s => new[]{s.GetEndPoint(0), s.GetEndPoint(1)}).ToList();
        }

        private void Init(Document doc)
        {
            _doc = doc;
        }
    }
}
