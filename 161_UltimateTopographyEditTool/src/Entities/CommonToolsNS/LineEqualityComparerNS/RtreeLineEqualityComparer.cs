/*
 * Reduces a list of lines to those that have no near-duplicate anywhere in it. Lines are indexed
 * in an R-tree by their rectangles. Each new line is matched against stored lines whose rectangles
 * contain or intersect its own, using endpoint distance regardless of direction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS;

internal class RtreeLineEqualityComparer : ILineEqualityComparer
{
    private readonly IRectangleCreator _rectangleCreator;
    
    public RtreeLineEqualityComparer(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }
    
    public IList<Line> Distinct(IList<Line> lines)
    {
        var existedLines = new HashSet<Line>();

        var tree = new RTree.RTree<Line>();

        foreach (var line in lines)
        {
            var rectangle = _rectangleCreator.GetRectangle(line);

            var intersectedLines = tree.Contains(rectangle).Union(tree.Intersects(rectangle)).ToList().Where(x => AreSame(x, line)).ToList();

            // A match drops the earlier line from the result but leaves it in the tree, so later
            // copies still find it and every copy of a repeated line is dropped: for A, B, A' the
            // result is just B.
            if (intersectedLines.Any())
            {
                foreach (var intersectedLine in intersectedLines)
                    existedLines.Remove(intersectedLine);
            }
            else
            {
                existedLines.Add(line);
                tree.Add(rectangle, line);
            }
        }   
        
        return existedLines.ToList();
    }

    private bool AreSame(Line line1, Line line2)
    {
        var points1 = Enumerable.Range(0, 2).Select(line1.GetEndPoint).ToList();
        var points2 = Enumerable.Range(0, 2).Select(line2.GetEndPoint).ToList();
        return points1.All(x=>points2.Any(y=>x.DistanceTo(y) < 0.001));
    }
}
