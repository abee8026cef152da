/*
 * Keeps an undirected graph as an adjacency map from each node id to the set of ids it touches,
 * with every access guarded by one lock. Each added edge is stored in both directions, so a query
 * from either end finds it. The map is null until Finish or Dispose assigns an empty one, and
 * before that AddEdge does nothing.
 */
using System;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class GraphEdgeSet : IScopedOperation, IDisposable
{
    private Dictionary<uint, HashSet<uint>> edges;
    private readonly object syncRoot = new object();

    public GraphEdgeSet()
    {
    }

    public void Finish()
    {
        edges = new Dictionary<uint, HashSet<uint>>();
    }

    public void AddEdge(uint first, uint second)
    {
        lock (syncRoot)
        {
            if (edges == null)
            {
                return;
            }
            if (!edges.ContainsKey(first))
            {
                edges.Add(first, new HashSet<uint>());
            }
            edges[first].Add(second);
            if (!edges.ContainsKey(second))
            {
                edges.Add(second, new HashSet<uint>());
            }
            edges[second].Add(first);
        }
    }

    /// <summary>
    /// Returns true when the edge is already present, checked from the first node's side only.
    /// Otherwise it adds the edge both ways and returns false. Example: after adding (3,5), a call
    /// with (5,3) returns true.
    /// </summary>
    public bool CheckAndAddEdge(uint first, uint second)
    {
        lock (syncRoot)
        {
            if (edges.ContainsKey(first) && edges[first].Contains(second))
            {
                return true;
            }
            if (!edges.ContainsKey(first))
            {
                edges.Add(first, new HashSet<uint>());
            }
            edges[first].Add(second);
            if (!edges.ContainsKey(second))
            {
                edges.Add(second, new HashSet<uint>());
            }
            edges[second].Add(first);
            return false;
        }
    }

    public void Dispose()
    {
        edges = new Dictionary<uint, HashSet<uint>>();
    }
}
