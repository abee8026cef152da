using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class LineSideClassifier : SplitNode
{
    private readonly EnvLine _line;
    private EnvLine _projectionLine;

    public LineSideClassifier(EnvLine line)
    {
        _line = line;
        // Built from the same end points as the main line, and used only for the X comparison in
        // CheckRight.
        _projectionLine = new EnvLine(_line.StartPoint, _line.EndPoint, false);
    }

    public override SplitNode FindNeighborFor(EnvPoint p1, EnvPoint p2)
    {
        // A point lying on the line cannot be placed by position, so the direction of p2 relative
        // to the line decides the side.
        if (p2 != null &&
            this.Contains(p1))
        {
            // A positive Z of the cross product is treated here as the right side.
            if (_line.Direction.CrossProduct(p2).Z > 0)
            {
                return rightNeighbor;
            }
            else
            {
                return leftNeighbor;
            }
        }
        else if (this.CheckRight(p1))
        {
            return rightNeighbor;
        }
        else
        {
            return leftNeighbor;
        }
    }

    private bool Contains(EnvPoint p1)
    {
        var dist = _line.Project(p1).Item1.DistanceTo(p1);
        // Points closer than 1e-6 to their projection count as lying on the line.
        return dist < 0.000001;
    }

    private bool CheckRight(EnvPoint p1)
    {
        var lineDot = _projectionLine.Project(p1).Item1;

        // Side is decided by X against the projected point; on a line parallel to X, where both
        // share the same X, Y decides instead: such a line runs from its right end to its left
        // end, so, as in the cross-product test above, a point below it is on the right.
        if (Math.Abs(p1.X - lineDot.X) < 0.000001)
        {
            return p1.Y < lineDot.Y;
        }
        return p1.X > lineDot.X;
    }

    public override void ProcessLine(EnvLine line, EnvPoint dot, SweepPointState prev, IList<EdgeNode> result, HashSet<EdgeNode> across)
    {
        SplitNode next = FindNeighborFor(dot, null);
        next.ProcessLine(line, dot, prev, result, across);
    }

    /// <summary>
    /// Left and right are swapped on purpose: this node's right neighbor is the one on the left of
    /// the border.
    /// </summary>
    protected override bool IsLeftNeighbor(SplitNode border)
    {
        return rightNeighbor == border;
    }

    protected override bool IsRightNeighbor(SplitNode border)
    {
        return leftNeighbor == border;
    }

    public override void ApplySides(Side prev, Side next, Side item1, List<EdgeNode> result)
    {
        SplitNode dir = next.Equals(Side.Left) ? leftNeighbor : rightNeighbor;
        // The side is flipped before it is passed to the chosen neighbor.
        Side dot = SideHelper.Opposite(next);
        dir.ApplySides(prev, dot, item1, result);
    }
}
