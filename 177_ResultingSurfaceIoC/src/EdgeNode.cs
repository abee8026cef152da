/*
 * Represents one edge cell of a split structure, bounded by two sweep-point nodes (startNode,
 * endNode) and two side lines (endLine on the left, startLine on the right). Splitting at a point
 * puts a SweepPointState in this edge's place, and splitting by a line puts a LineSideClassifier
 * there. Either way, every former neighbor is repointed to the new inner node, and the pending set
 * trades this edge for its two pieces. The edge can also derive a line between its end points, or
 * write its bounding quadrilateral into a Revit document as line elements named by labelIndex.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class EdgeNode : SplitNode
{
    /// <summary>
    /// A null sweep node means the edge is open at that end: GetRemainingLine then returns null,
    /// and CreateLabelledSegments drops the corners on that end.
    /// </summary>
    public SweepPointState startNode;
    public SweepPointState endNode;
    /// <summary>
    /// When a side line is null, CreateLabelledSegments uses a vertical line at leftBound (for
    /// endLine) or rightBound (for startLine) instead.
    /// </summary>
    public EnvLine startLine;
    public EnvLine endLine;
    private Model.EdgeStatus status;
    public uint labelIndex;

    public Model.EdgeStatus Status
    {
        get { return status; }
        set { status = value; }
    }

    /// <summary>
    /// Replaces this edge with node, which becomes the parent of the halves below and above it.
    /// This edge's neighbors move over to node.
    /// </summary>
    public void SplitWithNode(SweepPointState node, HashSet<EdgeNode> pending)
    {
        var (lower, upper) = SplitAt(node);
        node.leftNeighbor = lower;
        node.rightNeighbor = upper;
        // Neighbors are repointed before this edge leaves pending, so no neighbor still refers to
        // the replaced edge.
        foreach (SplitNode neighbor in neighbors)
        {
            neighbor.ReplaceNeighbor(this, node);
            node.neighbors.Add(neighbor);
        }
        lower.neighbors.Add(node);
        upper.neighbors.Add(node);
        pending.Remove(this);
        pending.Add(lower);
        pending.Add(upper);
    }

    /// <summary>
    /// The lower half runs from node to the old endNode, and the upper half runs from the old
    /// startNode to node. Both halves keep both side lines.
    /// </summary>
    private (EdgeNode, EdgeNode) SplitAt(SweepPointState node)
    {
        var lower = new EdgeNode();
        lower.endLine = endLine;
        lower.startLine = startLine;
        lower.startNode = node;
        lower.endNode = endNode;

        var upper = new EdgeNode();
        upper.endLine = endLine;
        upper.startLine = startLine;
        upper.startNode = startNode;
        upper.endNode = node;
        return (lower, upper);
    }

    /// <summary>
    /// Works like SplitWithNode but cuts the edge by a line. The two pieces are also appended to
    /// created, so the caller can find them.
    /// </summary>
    public override void ProcessLine(EnvLine line, EnvPoint point, SweepPointState state, IList<EdgeNode> created, HashSet<EdgeNode> pending)
    {
        var classifier = new LineSideClassifier(line);
        var (left, right) = SplitAt(line);
        classifier.leftNeighbor = left;
        classifier.rightNeighbor = right;
        foreach (SplitNode neighbor in neighbors)
        {
            neighbor.ReplaceNeighbor(this, classifier);
            classifier.neighbors.Add(neighbor);
        }
        left.neighbors.Add(classifier);
        right.neighbors.Add(classifier);
        created.Add(left);
        created.Add(right);
        pending.Remove(this);
        pending.Add(left);
        pending.Add(right);
    }

    /// <summary>
    /// The left piece keeps endLine as its left side and takes line as its right side. The right
    /// piece does the opposite. Both pieces keep both sweep nodes.
    /// </summary>
    private (EdgeNode, EdgeNode) SplitAt(EnvLine line)
    {
        var left = new EdgeNode();
        left.endLine = endLine;
        left.startLine = line;
        left.startNode = startNode;
        left.endNode = endNode;

        var right = new EdgeNode();
        right.endLine = line;
        right.startLine = startLine;
        right.startNode = startNode;
        right.endNode = endNode;
        return (left, right);
    }

    /// <summary>
    /// Checks whether other continues this edge past a sweep node. Both side lines must be the same
    /// objects, and this edge's endNode must be other's startNode.
    /// </summary>
    public bool IsSameEdge(EdgeNode other)
    {
        return ReferenceEquals(endLine, other.endLine) && ReferenceEquals(startLine, other.startLine) && ReferenceEquals(endNode, other.startNode);
    }

    public bool IsSameEdgeReversed(EdgeNode other)
    {
        return ReferenceEquals(endLine, other.endLine) && ReferenceEquals(startLine, other.startLine) && ReferenceEquals(startNode, other.endNode);
    }

    /// <summary>
    /// The edge is always added to edges. Only an edge whose status is still Undefined goes on to
    /// AttachToSide.
    /// </summary>
    public void CollectEdges(List<EdgeNode> edges, Side side)
    {
        edges.Add(this);
        if (!Status.Equals(Model.EdgeStatus.Undefined))
        {
            return;
        }
        AttachToSide(side, edges);
    }

    public override void ApplySides(Side first, Side second, Side third, List<EdgeNode> edges)
    {
        CollectEdges(edges, first);
    }

    /// <summary>
    /// Points and lines are compared by reference, not by coordinates. A null side line counts as
    /// touching neither end. Example: endLine starts at startNode's point but not at endNode's, so
    /// the two flags differ and a line between the two points is returned. If every side line
    /// touches both ends or neither end, the result is null.
    /// </summary>
    public EnvLine GetRemainingLine()
    {
        if (startNode == null || endNode == null)
        {
            return null;
        }
        bool endLineAtStart = Touches(endLine, startNode.ReferencePoint);
        bool endLineAtEnd = Touches(endLine, endNode.ReferencePoint);
        bool startLineAtStart = Touches(startLine, startNode.ReferencePoint);
        bool startLineAtEnd = Touches(startLine, endNode.ReferencePoint);
        if (endLineAtStart != endLineAtEnd || startLineAtStart != startLineAtEnd)
        {
            return new EnvLine(startNode.ReferencePoint, endNode.ReferencePoint);
        }
        return null;
    }

    private bool Touches(EnvLine line, EnvPoint point)
    {
        return line != null && (ReferenceEquals(line.StartPoint, point) || ReferenceEquals(line.EndPoint, point));
    }

    public void CreateLabelledSegments(Document document, double leftBound, double rightBound)
    {
        EnvLine leftLine = endLine ?? new EnvLine(new EnvPoint(leftBound, 0d, 0d), new EnvPoint(leftBound, 1d, 0d), false);
        EnvLine rightLine = startLine ?? new EnvLine(new EnvPoint(rightBound, 0d, 0d), new EnvPoint(rightBound, 1d, 0d), false);
        // These horizontal rays along X through each sweep point meet the side lines at the
        // quadrilateral's corners.
        EnvLine startRay = startNode != null ? new EnvLine(startNode.ReferencePoint, startNode.ReferencePoint + EnvPoint.BasisX, false) : null;
        EnvLine endRay = endNode != null ? new EnvLine(endNode.ReferencePoint, endNode.ReferencePoint + EnvPoint.BasisX, false) : null;

        EnvPoint leftStart = startRay != null ? leftLine.Intersect(startRay) : null;
        EnvPoint leftEnd = endRay != null ? leftLine.Intersect(endRay) : null;
        EnvPoint rightStart = startRay != null ? rightLine.Intersect(startRay) : null;
        EnvPoint rightEnd = endRay != null ? rightLine.Intersect(endRay) : null;

        // The corners are ordered left-start, left-end, right-end, right-start, which walks once
        // around the shape. Null corners are dropped, so an open end gives fewer points.
        List<EnvPoint> points = new List<EnvPoint> { leftStart, leftEnd, rightEnd, rightStart }.Where(x => x != null).ToList();
        var segments = new List<EnvLine>();
        for (int i = 0; i < points.Count; i++)
        {
            int nextIndex = i == points.Count - 1 ? 0 : i + 1;
            EnvPoint from = points[i];
            EnvPoint to = points[nextIndex];
            // Segments shorter than 1e-10 are skipped. For example, if both side lines meet at the
            // same sweep point, the two corners there coincide and the shape becomes a triangle.
            if (!(from.DistanceTo(to) < 1e-10))
            {
                segments.Add(new EnvLine(from, to));
            }
        }

        // Only the first created element gets labelIndex as its name.
        new GeometryHelpers().CreateLineElements(document, segments.Cast<IRevitLine>().ToList(), false)[0].Name = labelIndex.ToString();
    }
}
