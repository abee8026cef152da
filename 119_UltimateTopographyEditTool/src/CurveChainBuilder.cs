/*
 * Groups Revit curves into sets that belong together, using an R-tree of curve bounding rectangles
 * to find nearby candidates. GroupCurves builds the tree and then picks a strategy by loop mode.
 * Unknown grows chains whose end points meet, extending either free end and accepting reversed
 * curves. ContinousContours flood-fills clusters whose tangent directions carry on from one curve
 * into the next. The tree lives in _tempTscsRtree and each grouping path rebuilds it, and a curve
 * leaves the working set once placed, so later groups do not take it again.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveChainBuilder : ICurveGrouper
{
    private readonly ISpatialIndexer _geometryCalculator;
    private RTree<Curve> _tempTscsRtree;

    public CurveChainBuilder(ISpatialIndexer geometryCalculator)
    {
        _geometryCalculator = geometryCalculator;
    }

    public IList<List<Curve>> GroupCurves(IList<Curve> tscs, LoopMode state)
    {
        _tempTscsRtree = GenerateRtreeTscs(tscs);
        if (state == LoopMode.Unknown)
        {
            return GenerateFramesInternal(tscs);
        }
        if (state == LoopMode.ContinousContours)
        {
            return TryConnectTscs(tscs);
        }
        return new List<List<Curve>>();
    }

    private RTree<Curve> GenerateRtreeTscs(IList<Curve> tscs)
    {
        RTree<Curve> result = new RTree<Curve>();
        foreach (Curve curve in tscs)
        {
            RTree.Rectangle rect = GetBoundingBoxOfTscs(curve);
            result.Add(rect, curve);
        }
        return result;
    }

    /// <summary>
    /// Tessellated points are used so that a curved segment's bulge lies inside the rectangle, not
    /// just its end points.
    /// </summary>
    private RTree.Rectangle GetBoundingBoxOfTscs(Curve tsc)
    {
        //получаем вертексы
        IList<XYZ> polypoints = tsc.Tessellate();
        return _geometryCalculator.CreateBounds(polypoints);
    }

    private IList<List<Curve>> GenerateFramesInternal(IList<Curve> tscs)
    {
        return ConnectTscsToChains(new HashSet<Curve>(tscs));
    }

    private IList<List<Curve>> TryConnectTscs(IList<Curve> tscs)
    {
        if (!tscs.Any())
        {
            return new List<List<Curve>>();
        }
        return ChainCurveLoops(new HashSet<Curve>(tscs)).ToList();
    }

    /// <summary>
    /// A depth-first flood fill in which the stack holds curves found but not yet expanded. A
    /// neighbour joins when its rectangle meets the current curve's rectangle, it is still in tscs,
    /// and AreConnected matches the current curve's end direction to its start direction; position
    /// is checked only through the rectangle overlap.
    /// </summary>
    public IList<List<Curve>> ChainCurveLoops(HashSet<Curve> tscs)
    {
        var frameTscConnectionsList = new List<List<Curve>>();

        _tempTscsRtree = GenerateRtreeTscs(tscs.ToList());

        while (tscs.Any())
        {
            HashSet<Curve> currentlyConnectedTscs = new HashSet<Curve>();
            Stack<Curve> optionalConnections = new Stack<Curve>();
            Curve randomTsc = tscs.First();
            tscs.Remove(randomTsc);
            optionalConnections.Push(randomTsc);

            currentlyConnectedTscs.Add(randomTsc);

            while (optionalConnections.Count > 0)
            {
                var currentTsc = optionalConnections.Pop();

                if (!currentTsc.IsBound)
                {
                    continue;
                }
                currentlyConnectedTscs.Add(currentTsc);
                IList<XYZ> beginCoordinate = currentTsc.Tessellate();
                RTree.Rectangle rect = _geometryCalculator.CreateBounds(beginCoordinate);
                IList<Curve> neighbourhoodTscs = GetCurvesAtRectangle(rect);

                bool IsConnectedToCurrent(Curve neighbourhood)
                {
                    return AreConnected(currentTsc, neighbourhood);
                }
                // Removing each pushed curve from tscs here stops other curves in the same group
                // from pushing it again.
                foreach (Curve secondTsc in neighbourhoodTscs.Except(new List<Curve> { currentTsc }).ToList()
                             .Where(IsConnectedToCurrent)
                             .Where(tscs.Contains)
                             .ToList())
                {
                    optionalConnections.Push(secondTsc);
                    tscs.Remove(secondTsc);
                }
            }
            frameTscConnectionsList.Add(currentlyConnectedTscs.ToList());
        }
        return frameTscConnectionsList;
    }

    /// <summary>
    /// rootTsc is the curve at the chain's end-point-1 side and touchingTsc the one at its
    /// end-point-0 side, both in chain orientation; forms keeps the curves as given, in the order
    /// they were found rather than along the chain.
    /// </summary>
    private IList<List<Curve>> ConnectTscsToChains(HashSet<Curve> tscs)
    {
        var chains = new List<List<Curve>>();
        while (tscs.Any())
        {
            Curve firstTsc = tscs.First();
            tscs.Remove(firstTsc);
            // Rebuilt from the curves no chain holds yet, so a curve joins one chain only.
            _tempTscsRtree = GenerateRtreeTscs(tscs.ToList());
            Curve rootTsc = firstTsc;
            Curve touchingTsc = firstTsc;
            List<Curve> forms = new List<Curve> { firstTsc };
            while (true)
            {
                (Curve, int, bool) connection = TryConnectOptionalOutTsc(forms, rootTsc, touchingTsc);
                if (connection.Item1 == null)
                {
                    break;
                }
                Curve connectedTsc = connection.Item1;
                forms.Add(connectedTsc);
                tscs.Remove(connectedTsc);
                Curve orientedTsc = connection.Item3 ? connectedTsc.CreateReversed() : connectedTsc;
                // Example: tail A ends at P and curve B's end point 1 lies at P, so the result is
                // index 1 with reversal, and rootTsc becomes B reversed, whose end point 1 is B's
                // old start.
                if (connection.Item2 == 0)
                {
                    touchingTsc = orientedTsc;
                }
                if (connection.Item2 == 1)
                {
                    rootTsc = orientedTsc;
                }
            }
            chains.Add(forms);
        }
        return chains;
    }

    (Curve, int, bool) TryConnectOptionalOutTsc(List<Curve> forms, Curve rootTsc, Curve touchingTsc)
    {
        // The tail (index 1 on rootTsc) is tried before the head (index 0 on touchingTsc), each
        // first unreversed and then reversed; (null, 0, false) means the chain is complete.
        for (int curveWatchableIndex = 1; curveWatchableIndex >= 0; curveWatchableIndex--)
        {
            var closedCurve = curveWatchableIndex == 1 ? rootTsc : touchingTsc;
            for (int reverseFilter = 0; reverseFilter < 2; reverseFilter++)
            {
                Curve firstConnectedElement = TryConnectOptionalOutTsc(forms, closedCurve, curveWatchableIndex, reverseFilter == 1);
                if (firstConnectedElement != null)
                {
                    return (firstConnectedElement, curveWatchableIndex, reverseFilter == 1);
                }
            }
        }
        return (null, 0, false);
    }

    Curve TryConnectOptionalOutTsc(List<Curve> forms, Curve tsc, int tscPointIndex, bool reversePoint)
    {
        var tscPoint = tsc.GetEndPoint(tscPointIndex);
        var rect = _geometryCalculator.CreateBounds(new List<XYZ> { tscPoint });
        var pointTsc = GetCurvesAtRectangle(rect).Where(FilterElements).ToList();
        // revIndex is the end of the candidate that must coincide with tscPoint: unreversed, a
        // tail needs a candidate starting there and a head needs one ending there, and reversal
        // flips that. Example: index 1, not reversed, gives revIndex 0.
        var revIndex = reversePoint ? tscPointIndex : tscPointIndex == 0 ? 1 : 0;
        if (tscPointIndex == 1)
        {
            return pointTsc.FirstOrDefault(FilterReservedElements);
        }
        return pointTsc.FirstOrDefault(FilterReservedElements);

        bool FilterReservedElements(Curve t)
        {
            return t.GetEndPoint(revIndex).IsAlmostEqualTo(tscPoint);
        }

        bool FilterElements(Curve t)
        {
            return !forms.Contains(t);
        }
    }

    IList<Curve> GetCurvesAtRectangle(RTree.Rectangle rect)
    {
        return _tempTscsRtree.Intersects(rect).Concat(_tempTscsRtree.Contains(rect)).ToList();
    }

    /// <summary>
    /// Both curves must be straight or both curved, and the XY direction leaving curve at its end
    /// must match the one entering curve1 at its start within 0.2, so the check is not symmetric.
    /// Example: two lines along +X both give (1,0,0) and connect; a line along +X followed by one
    /// along +Y does not.
    /// </summary>
    public static bool AreConnected(Curve curve, Curve curve1)
    {
        bool isStraight = IsStraight(curve);
        bool isStraight1 = IsStraight(curve1);
        if (isStraight && !isStraight1)
        {
            return false;
        }
        if (!isStraight && isStraight1)
        {
            return false;
        }
        var curvePoint = GetEndDirection(curve, 1);
        var curvePoint1 = GetEndDirection(curve1, 0);

        return curvePoint.IsAlmostEqualTo(curvePoint1, 0.2);
    }
    /// <summary>
    /// Straight means every tessellated point lies within a fixed tolerance of the chord from the
    /// first to the last point; a curve whose ends nearly meet counts as curved, which also keeps
    /// Line.CreateBound from getting coincident points.
    /// </summary>
    static bool IsStraight(Curve curve)
    {
        if (curve is Line)
        {
            return true;
        }
        IList<XYZ> contourCoords = curve.Tessellate();
        if (!contourCoords.Any())
        {
            return false;
        }
        XYZ pointA = contourCoords.FirstOrDefault();
        XYZ pointB = contourCoords.LastOrDefault();
        if (pointA.DistanceTo(pointB) < 0.0032808398950131233)
        {
            return false;
        }
        Line tempLine = Line.CreateBound(pointA, pointB);
        var subCoords = contourCoords.Except(new List<XYZ> { pointA, pointB }).ToList();
        if (CollectionHelper.IsNullOrEmpty(subCoords))
        {
            return true;
        }
        return subCoords.All(c => tempLine.Distance(c) < 0.0032808398950131233);
    }
    public static XYZ GetEndDirection(Curve form, int index)
    {
        // Z is dropped from the end tangent before normalizing, so slope does not affect the
        // direction comparison.
        var derSource = form.ComputeDerivatives(form.GetEndParameter(index), false);
        var xyz = derSource.BasisX;
        return new XYZ(xyz.X, xyz.Y, 0).Normalize();
    }
}
