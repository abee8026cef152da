/*
 * Finds which group of lines holds a line near a given point. Every line is indexed in an R-tree
 * together with the group it belongs to. The point's bounds then select candidate lines, and after
 * the filter and ordering, the first candidate's whole group is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal sealed partial class NearestLineFinder : ILineSearcher
{
    private readonly IRectangleIndexer indexer;

    public NearestLineFinder(IRectangleIndexer rectangleIndexer)
    {
        indexer = rectangleIndexer;
    }

    public IList<Line> FindLines(IList<List<Line>> lineGroups, XYZ point)
    {
        var tree = BuildTree(lineGroups);
        return FindNearest(tree, point);
    }

    private IList<Line> FindNearest(RTree.RTree<(Line, List<Line>)> tree, XYZ point)
    {
        var bounds = indexer.ComputeBounds(new List<XYZ>{point});
        
        // When no candidate passes the filter, FirstOrDefault yields a default tuple whose group
        // is null, so an empty list is returned instead.
        return tree.Intersects(bounds)
            .ToList()
            .Where(bgj)
            .OrderBy(emp)
            .FirstOrDefault().Item2 ?? new List<Line>();
    }

    private RTree.RTree<(Line, List<Line>)> BuildTree(IList<List<Line>> lineGroups)
    {
        var tree = new RTree.RTree<(Line, List<Line>)>();
        
        foreach (var group in lineGroups)
        {
            foreach (var line in group)
            {
                // A group appears once for each of its lines, so whichever of its lines is chosen,
                // the whole group comes back.
                tree.Add(indexer.ComputeBounds(line), (line, group));
            }
        }

        return tree;
    }
}
