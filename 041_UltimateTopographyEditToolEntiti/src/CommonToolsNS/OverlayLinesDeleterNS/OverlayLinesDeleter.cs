/*
 * Merges two lists of Revit lines, collects both endpoints of every line, and passes those points
 * to the rectangle creator to build an R-tree with a fixed grip size. It then returns a new empty
 * list.
 */
using Autodesk.Revit.DB;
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

            var lines = mainLines.Concat(liesToProceed).ToList();

            // Each line contributes endpoint 0 and then endpoint 1, so three lines give six
            // points; an endpoint shared by two lines appears twice.
            var vertices = CollectAllPoints(lines);
            CreateTree(vertices);

            return new List<Line>();
        }

        private RTree.RTree<XYZ> CreateTree(IList<XYZ> points)
        {
            return _rectangleCreator.GetTree(points, CommonGripSize: 0.00005);
        }

        private IList<XYZ> CollectAllPoints(List<Line> allLines)
        {
            return allLines
                .SelectMany(s =>
                {
                    return new XYZ[] { s.GetEndPoint(0), s.GetEndPoint(1) };
                })
                .ToList();
        }

        private void Init(Document doc)
        {
            _doc = doc;
        }
    }
}
