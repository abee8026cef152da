/*
 * Removes near-duplicate lines while keeping the first occurrence of each. Each line, or endpoint
 * pair, is checked against items already in an R-tree whose rectangles intersect its own. It is
 * added only if none lies within tolerance, and the tree's whole content is then read back as the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS;

internal class RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates : ILineEqualityComparer
{
    private readonly IRectangleCreator _rectangleCreator;

    public RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    public IList<Line> Distinct(IList<Line> lines)
    {
        var tree = new RTree.RTree<Line>();

        foreach (var line in lines)
        {
            var rectangle = _rectangleCreator.GetRectangle(line);
            
            if (!tree.Intersects(rectangle).Any(x=>AreSame(x, line)))
                tree.Add(rectangle, line);
        }
        
        // Querying with the tree's own bounds returns every stored line, which is the first copy
        // of each group.
        return tree.Contains(tree.getBounds());
    }
    
    private bool AreSame(Line line1, Line line2)
    {
        var points1 = Enumerable.Range(0, 2).Select(line1.GetEndPoint).ToList();
        var points2 = Enumerable.Range(0, 2).Select(line2.GetEndPoint).ToList();
        return points1.All(x=>points2.Any(y=>x.DistanceTo(y) < 0.001));
    }
    
    private bool AreSame((XYZ Item1, XYZ Item2) first, (XYZ Item1, XYZ Item2) second)
    {
        // Pairs match in the same order or with their endpoints swapped.
        return AreClose(first.Item1, second.Item1) && AreClose(first.Item2, second.Item2) 
               || AreClose(first.Item1, second.Item2) && AreClose(first.Item2, second.Item1);
    }

    private bool AreClose(XYZ firstStartPoint, XYZ secondStartPoint)
    {
        // 1/304.8 is one millimetre in Revit's foot-based internal units, looser than the 0.001
        // used by the Line overload.
        return firstStartPoint.DistanceTo(secondStartPoint) < 1.0 / 304.8;
    }

    public IList<(XYZ, XYZ)> Distinct(IList<(XYZ, XYZ)> lines)
    {
        var tree = new RTree.RTree<(XYZ, XYZ)>();

        foreach (var line in lines)
        {
            // The rectangle is built from both endpoints because a tuple has no Line to pass.
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {line.Item1, line.Item2});
            
            if (!tree.Intersects(rectangle).Any(x=>AreSame(x, line)))
                tree.Add(rectangle, line);
        }
        
        return tree.Contains(tree.getBounds());
    }
}
