/*
 * A vertex of a line graph that holds a point, an index and the ConnectedLine edges touching it.
 * It finds neighbors, removes edges, and can test whether it lies straight between two others and
 * merge that pair. MergeCollinearEdges edits the neighbors' edge lists, not this vertex's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
///     Вершина графа линий с примыкающими рёбрами.
/// </summary>
internal sealed class VertexNode
{
    private readonly EnvPoint _point;
    private readonly int _index;
    private IList<ConnectedLine> _edges;

    public VertexNode(EnvPoint point, int index)
    {
        _point = point;
        _index = index;
        _edges = new List<ConnectedLine>();
    }

    public EnvPoint GetPoint()
    {
        return _point;
    }

    public int GetIndex()
    {
        return _index;
    }

    public IList<ConnectedLine> GetEdges()
    {
        return _edges;
    }

    public void AddEdge(ConnectedLine edge)
    {
        _edges.Add(edge);
    }

    public bool HasMultipleEdges()
    {
        return _edges.Count > 1;
    }

    public IList<VertexNode> GetNeighbors()
    {
        // Takes both ends of every edge and drops this vertex; a neighbor joined by two edges
        // appears twice.
        return _edges
            .SelectMany(edge => new[] { edge.GetEndpoint(PathWalker.Direction.Forward), edge.GetEndpoint(PathWalker.Direction.Backward) })
            .Where(IsNotSelf)
            .ToList();
    }

    public ConnectedLine FindEdgeTo(VertexNode other)
    {
        return _edges.FirstOrDefault(edge => edge.FindEndpoint(this) == other);
    }

    public void RemoveEdgeTo(VertexNode target)
    {
        // Matches the target at either end and removes only the first such edge; does nothing when
        // none is found.
        ConnectedLine edge = _edges.FirstOrDefault(e =>
            e.GetEndpoint(PathWalker.Direction.Forward) == target || e.GetEndpoint(PathWalker.Direction.Backward) == target);
        if (edge == null)
        {
            return;
        }

        _edges.Remove(edge);
    }

    /// <summary>
    ///     Проверяет, что вершина лежит на прямой между двумя соседями.
    /// </summary>
    public bool IsStraightPair()
    {
        if (_edges.Count != 2)
        {
            return false;
        }

        VertexNode previous = _edges[0].FindEndpoint(this);
        VertexNode next = _edges[1].FindEndpoint(this);
        EnvPoint incoming = (GetPoint() - previous.GetPoint()).Normalize();
        EnvPoint outgoing = (next.GetPoint() - GetPoint()).Normalize();
        // The unit directions must agree within 1e-10: previous (0,0,0), this (1,0,0), next
        // (3,0,0) gives dot 1 and true, while next (-1,0,0) gives -1 and false.
        return Math.Abs(1d - incoming.DotProduct(outgoing)) < 1e-10;
    }

    /// <summary>
    ///     Заменяет два ребра вершины одним ребром между её соседями.
    /// </summary>
    public void MergeCollinearEdges()
    {
        // Needs at least two edges, otherwise this indexing throws.
        VertexNode first = _edges[0].FindEndpoint(this);
        VertexNode second = _edges[1].FindEndpoint(this);
        first.RemoveEdgeTo(this);
        second.RemoveEdgeTo(this);
        // Both neighbors share one new edge object, and each adds it only if they are not already
        // neighbors, so no duplicate edge appears.
        var line = new ConnectedLine(first, second);
        if (!first.GetNeighbors().Contains(second))
        {
            first.AddEdge(line);
        }

        if (!second.GetNeighbors().Contains(first))
        {
            second.AddEdge(line);
        }
    }

    private bool IsNotSelf(VertexNode node)
    {
        return !ReferenceEquals(node, this);
    }
}
