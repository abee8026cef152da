/*
 * Returns the lines to check that have no near-identical line in a reference set. The reference
 * lines are put into an R-tree by the rectangle creator. Each candidate's rectangle then queries
 * that tree, and each hit is compared by endpoint distance both as stored and reversed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS;

internal class LineComparer : ILineComparer
{
    private readonly IRectangleCreator _rectangleCreator;

    public LineComparer(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }
    
    public IList<Line> GetMissed(IList<Line> referenceLines, IList<Line> linesToCheck)
    {
        var tree = _rectangleCreator.GetTree(referenceLines.Cast<Curve>().ToList());
        return linesToCheck.Where(x => IsAnySimilar(x, tree) == false).ToList();
    }

    private bool IsAnySimilar(Line line, RTree.RTree<Curve> tree)
    {
        var rectangle = _rectangleCreator.GetRectangle(line);
        
        return tree.Intersects(rectangle).Any(x =>
            AreSimilar(x as Line, line) || AreSimilar(x.CreateReversed() as Line, line));
    }

    private bool AreSimilar(Line firstLine, Line secondLine)
    {
        // Start is matched only to start and end only to end; the reversed retry in IsAnySimilar
        // handles opposite direction.
        return ArePointsClose(firstLine.GetEndPoint(0), secondLine.GetEndPoint(0)) &&
               ArePointsClose(firstLine.GetEndPoint(1), secondLine.GetEndPoint(1));
    }

    private bool ArePointsClose(XYZ firstPoint, XYZ secondPoint)
    {
        return firstPoint.DistanceTo(secondPoint) < 0.001;
    }
}
