/*
 * Routes points and edges through a sweep tree node keyed by one reference point. Points go to the
 * right neighbour when they lie higher or, at equal height within 1e-6, further right. Edges go to
 * the right neighbour with their last point unchanged. Unless this node is preComparer, they also
 * go to the left neighbour with the point where they cross the reference height.
 */
using System;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SweepPointState : SplitNode
{
    public EnvPoint ReferencePoint;

    public SweepPointState(EnvPoint point)
    {
        ReferencePoint = point;
    }

    public override SplitNode FindNeighborFor(EnvPoint nextPoint, EnvPoint actualPoint)
    {
        // Heights within 1e-6 count as equal, so the tie is broken by X: with reference (5,2), the
        // point (3,2.0000001) goes left because 3 is not greater than 5.
        if(Math.Abs(nextPoint.Y - ReferencePoint.Y) > 0.000001)
        {
            return nextPoint.Y > ReferencePoint.Y? rightNeighbor : leftNeighbor;
        }
        return nextPoint.X > ReferencePoint.X ? rightNeighbor : leftNeighbor;
    }

    public override void ProcessLine(EnvLine line, EnvPoint lastPoint, SweepPointState preComparer, IList<EdgeNode> linesOfActualPolygon, HashSet<EdgeNode> edgeLinesOfActualPolygon)
    {
        // A null lastPoint skips the right side entirely.
        if(lastPoint != null) rightNeighbor.ProcessLine(line, lastPoint, preComparer, linesOfActualPolygon, edgeLinesOfActualPolygon);
        // Descent stops at preComparer after its right side is handled, so its left side never
        // receives this edge.
        if (ReferenceEquals(this, preComparer)) return;
        // Horizontal edges have no single crossing at the reference height and would divide by
        // zero in InterpolateAtReferenceY, so they keep lastPoint.
        var anotThis = IsHorizontal(line) ? lastPoint : InterpolateAtReferenceY(line);
        leftNeighbor.ProcessLine(line, anotThis, preComparer, linesOfActualPolygon, edgeLinesOfActualPolygon);
    }

    private bool IsHorizontal(EnvLine line)
    {
        return Math.Abs(line.StartPoint.Y - line.EndPoint.Y) < 0.000001;
    }

    public EnvPoint InterpolateAtReferenceY(EnvLine line)
    {
        // delta is the fraction of the edge's Y span at which the reference height lies: start Y
        // 0, end Y 4 and reference Y 1 give 0.25. It falls outside 0 to 1 when the height lies
        // beyond the edge.
        var delta = (ReferencePoint.Y - line.StartPoint.Y) / (line.EndPoint.Y - line.StartPoint.Y);
        return line.StartPoint + delta * line.Direction * line.Length;
    }

    public override void ApplySides(Side previous, Side next, Side rect, List<EdgeNode> points)
    {
        // The neighbour on the given side is chosen and is passed the opposite side as its rect.
        SplitNode planeComparer = (rect == Side.Left ? leftNeighbor : rightNeighbor);
        var samePrev = SideHelper.Opposite(rect);
        planeComparer.ApplySides(previous, next, samePrev, points);
    }
}
