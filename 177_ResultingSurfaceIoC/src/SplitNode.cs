/*
 * Base node of a split graph. Each node keeps left and right neighbor slots plus a neighbor set.
 * The virtual hooks here do nothing or return null or false, leaving subclasses to supply side
 * tests, line processing and side application. AttachToSide uses those tests to pick a neighbor
 * and hands the walk to its ApplySides.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal class SplitNode
{
    public SplitNode leftNeighbor;
    public SplitNode rightNeighbor;

    public HashSet<SplitNode> neighbors = new HashSet<SplitNode>();

    /// <summary>
    /// Both slots are checked, so a node held as both left and right neighbor is replaced in each;
    /// the neighbors set is not changed.
    /// </summary>
    public void ReplaceNeighbor(SplitNode fr, SplitNode to) {
        if (leftNeighbor == fr)
            leftNeighbor = to;
        if (rightNeighbor == fr)
            rightNeighbor = to;
    }

    public virtual SplitNode FindNeighborFor(EnvPoint frPoint, EnvPoint toPoint) {
        return null;
    }

    public virtual void ProcessLine(EnvLine ln, EnvPoint currentVerticePoint, SweepPointState verticeToEmptyBranch, IList<EdgeNode> verticesPath, HashSet<EdgeNode> processedVertices) {
    }

    protected virtual bool IsLeftNeighbor(SplitNode bgv) {
        return false;
    }

    protected virtual bool IsRightNeighbor(SplitNode bgv) {
        return false;
    }

    protected void AttachToSide(Side dir, List<EdgeNode> output) {
        var surface = FindBySide(dir);

        if (surface == null) {
            // With no neighbor matching the side, the request passes to the first node in the set;
            // an empty set yields null here and the call throws.
            neighbors.FirstOrDefault().AttachToSide(dir, output);
            return;
        }

        if (dir == Side.Undefined)
            dir = surface.IsLeftNeighbor(this) ? Side.Left : Side.Right;

        surface.ApplySides(dir, dir, dir, output);
    }


    public virtual void ApplySides(Side startDirection, Side currentDir, Side lastDirection, List<EdgeNode> verticesPath) {
    }

    SplitNode FindBySide(Side dir) {
        // Any Side value other than these three returns null, which sends AttachToSide to its
        // fallback.
        switch (dir) {
        case Side.Undefined:
            return neighbors.FirstOrDefault(x => x.IsLeftNeighbor(this));
        case Side.Left:
            return neighbors.FirstOrDefault(MatchesLeft);
        case Side.Right:
            return neighbors.FirstOrDefault(MatchesRight);
        default:
            return null;
        }
    }

    bool MatchesLeft(SplitNode x) => x.IsLeftNeighbor(this);

    bool MatchesRight(SplitNode x) => x.IsRightNeighbor(this);
}
