/*
 * Groups line segments, given as point pairs, into connected sets, where two segments connect when
 * an endpoint of one lies within Tolerance of an endpoint of the other. Collect indexes every
 * segment in an R-tree by its bounding rectangle, then repeatedly takes an unassigned segment and
 * grows its group with a stack-based search. The tree is held in a field and rebuilt on each
 * Collect call, so FindConnectedCurve depends on CreateRTree having run first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;

internal class TwoEndsLineCollector : ILinesCollector
{
    private readonly IRectangleCreator _rectangleCreator;
    private RTree<(XYZ, XYZ)> _rTree;
    /// <summary>
    /// Distance in model units below which two endpoints count as the same point.
    /// </summary>
    private const double Tolerance = 0.001;
    
    public TwoEndsLineCollector(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    public List<List<(XYZ, XYZ)>> Collect(IList<(XYZ, XYZ)> lines)
    {
        var collectionOfCurveCollections = new List<List<(XYZ, XYZ)>>();

        if (lines.Any() is false)
        {
            return collectionOfCurveCollections;
        }
        
        _rTree = CreateRTree(lines);
        
        // Working set of unassigned segments; duplicate input pairs collapse to one entry, and
        // each FindConnectedCurve call removes the group it returns, so the loop ends.
        var curveList = new HashSet<(XYZ, XYZ)>(lines);

        while (curveList.Any())
        {
            var list = FindConnectedCurve(curveList).ToList();
            collectionOfCurveCollections.Add(list);
        }

        return collectionOfCurveCollections;
    }

    private RTree<(XYZ, XYZ)> CreateRTree(IList<(XYZ, XYZ)> lines)
    {
        var result = new RTree<(XYZ, XYZ)>();

        foreach (var curve in lines)
        {
            // Each segment is stored under the rectangle built from its two endpoints, so a
            // rectangle query returns segments whose boxes overlap.
            result.Add(_rectangleCreator.CreateRectangleFromPoints([
                curve.Item1,
                curve.Item2
            ]), curve);
        }

        return result;
    }
    
    private IList<(XYZ, XYZ) > FindConnectedCurve(HashSet<(XYZ, XYZ)> curveList)
    {
        var chain = new HashSet<(XYZ, XYZ)>();
        var currentCurve = curveList.First();
        chain.Add(currentCurve);
        curveList.Remove(currentCurve);
        var stack = new Stack<(XYZ, XYZ)>();
        stack.Push(currentCurve);

        while (stack.Count > 0)
        {
            currentCurve = stack.Pop();
            chain.Add(currentCurve);

            var minMaxPoints = new List<XYZ>
            {
                currentCurve.Item1,
                currentCurve.Item2,
            };
            
            // Tree hits only overlap in bounding boxes; keep those still unassigned that share an
            // endpoint within Tolerance, e.g. (0,0,0)-(1,0,0) and (1,0.0005,0)-(2,0,0) connect
            // because their ends are 0.0005 apart.
            var possibleConnectedCurve = _rTree.Intersects(_rectangleCreator.CreateRectangleFromPoints(minMaxPoints))
                .ToList().Where(curveList.Contains).ToList().Where(possibleConnectedCurve => possibleConnectedCurve.Item1.DistanceTo(currentCurve.Item1) < Tolerance ||
                                                                                              possibleConnectedCurve.Item1.DistanceTo(currentCurve.Item2) < Tolerance ||
                                                                                              possibleConnectedCurve.Item2.DistanceTo(currentCurve.Item1) < Tolerance ||
                                                                                              possibleConnectedCurve.Item2.DistanceTo(currentCurve.Item2) < Tolerance);

            // Removing a segment from curveList when it is pushed stops another neighbour from
            // pushing it again.
            foreach (var curve in possibleConnectedCurve.Where(x => chain.Contains(x) is false).ToList())
            {
                stack.Push(curve);
                curveList.Remove(curve);
            }
        }

        return chain.ToList();
    }
}
