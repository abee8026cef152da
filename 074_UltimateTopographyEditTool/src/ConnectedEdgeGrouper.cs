/*
 * Sorts line segments into groups that touch one another, judged by overlapping bounding boxes
 * rather than shared endpoints. BuildSegments indexes every segment in an R-tree, then repeatedly
 * calls GetClosedRoute on a shrinking set of unassigned segments until none remain. GetClosedRoute
 * runs a stack-based depth-first walk that removes each segment from that shared set as it is
 * reached, so each distinct segment ends up in exactly one group. The tree field must be filled
 * before the walk starts, because the walk queries it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ConnectedEdgeGrouper : ISegmentBuilder
{
    private readonly IRectangleIndexer _rectangleIndexer;
    /// <summary>
    /// Rebuilt on every BuildSegments call and read by GetClosedRoute, so it always matches the
    /// segments currently being grouped.
    /// </summary>
    private RTree.RTree<(XYZ startPoint, XYZ endPoint)> _treedICurves;

    public ConnectedEdgeGrouper(IRectangleIndexer rectangleIndexer)
    {
        _rectangleIndexer = rectangleIndexer;
    }

    public List<List<(XYZ startPoint, XYZ endPoint)>> BuildSegments(
        IList<(XYZ startPoint, XYZ endPoint)> threePoints)
    {
        List<List<(XYZ startPoint, XYZ endPoint)>> enclosedCurves = new List<List<(XYZ startPoint, XYZ endPoint)>>();
        // Empty input returns an empty list without building a tree.
        if (!threePoints.Any())
        {
            return enclosedCurves;
        }

        _treedICurves = InsertInTree(threePoints);
        // Equal tuples collapse here, so a repeated segment is grouped only once.
        HashSet<(XYZ, XYZ)> toClose = new HashSet<(XYZ, XYZ)>(threePoints);
        // Each pass removes at least its start segment from the set, so the loop always
        // terminates.
        while (toClose.Any())
        {
            List<(XYZ, XYZ)> closedRoute = GetClosedRoute(toClose).ToList();
            enclosedCurves.Add(closedRoute);
        }

        return enclosedCurves;
    }

    private RTree.RTree<(XYZ startPoint, XYZ endPoint)> InsertInTree(IList<(XYZ startPoint, XYZ endPoint)> threePoints)
    {
        RTree.RTree<(XYZ startPoint, XYZ endPoint)> tree = new RTree.RTree<(XYZ startPoint, XYZ endPoint)>();
        foreach ((XYZ startPoint, XYZ endPoint) curve in threePoints)
        {
            tree.Add(_rectangleIndexer.ComputeBounds(new List<XYZ>() { curve.startPoint, curve.endPoint }), curve);
        }

        return tree;
    }

    private IList<(XYZ startPoint, XYZ endPoint)> GetClosedRoute(HashSet<(XYZ, XYZ)> threePoints)
    {
        HashSet<(XYZ, XYZ)> visitedCurve = new HashSet<(XYZ, XYZ)>();
        (XYZ, XYZ) posibleStartCurve = threePoints.First();
        // The seed is removed before the walk so that later passes cannot pick it again.
        threePoints.Remove(posibleStartCurve);
        Stack<(XYZ, XYZ)> algorithmHelper = new Stack<(XYZ, XYZ)>();
        algorithmHelper.Push(posibleStartCurve);
        visitedCurve.Add(posibleStartCurve);
        while (algorithmHelper.Count > 0)
        {
            (XYZ, XYZ) curCurve = algorithmHelper.Pop();
            visitedCurve.Add(curCurve);
            List<XYZ> curveAsList = new List<XYZ>() { curCurve.Item1, curCurve.Item2 };
            RTree.Rectangle curveBbox = _rectangleIndexer.ComputeBounds(curveAsList);

            // Candidates are limited to segments whose bounds overlap the current one and that are
            // still unassigned. Removing them from the shared set as they are pushed keeps another
            // branch from pushing them twice.
            foreach ((XYZ, XYZ) point3 in _treedICurves.Intersects(curveBbox).Where(w => threePoints.Contains(w)).ToList().Where(curve => curve != curCurve).Where(curve => !visitedCurve.Contains(curve)).ToList())
            {
                algorithmHelper.Push(point3);
                threePoints.Remove(point3);
            }
        }

        return visitedCurve.ToList();
    }
}
