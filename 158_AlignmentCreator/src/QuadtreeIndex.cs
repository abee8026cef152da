/*
 * Indexes 2D points for lookup by position. AddPoint gives each point the next sequential index
 * and inserts it into a root node built over fixed bounds, with the per-node element limit and
 * maximum depth passed in. Queries take either a position or a box plus a tolerance and collect
 * the matching IndexedPoints; FirstHitIndex and HasHit are thin wrappers over QueryHits.
 * GetDebugInfo walks the nodes to gather node counts, element counts, the deepest level reached
 * and a histogram.
 */
using System.Collections.Generic;
using AlignmentCreator.Geometry.Triangulation;

/// <summary>
/// Quadtree для индексации точек и поиска по положению.
/// </summary>
internal sealed partial class QuadtreeIndex
{
    private readonly QuadtreeNode _root;
    /// <summary>
    /// Indices start at 0 and follow insertion order, so the third AddPoint call produces index 2.
    /// </summary>
    private int _nextIndex = 0;

    /// <summary>
    /// Defaults are at most 10 elements per node and a depth limit of 8.
    /// </summary>
    public QuadtreeIndex(Bounds2D bounds, int maxElementsCount = 10, int maxDepth = 8)
    {
        _root = new QuadtreeNode(bounds, 0, maxElementsCount, maxDepth);
    }

    public int FirstHitIndex(double x, double y, double tolerance)
    {
        var hits = QueryHits(x, y, tolerance);
        // Returns -1 when nothing lies within the tolerance; "first" means first in the query's
        // result order, not the nearest point.
        return hits.Count > 0 ? hits[0].Index : -1;
    }

    public bool HasHit(double x, double y, double tolerance)
    {
        return QueryHits(x, y, tolerance).Count > 0;
    }

    public void AddPoint(double x, double y)
    {
        var point = new IndexedPoint(_nextIndex++, x, y);
        _root.Insert(point);
    }

    public List<IndexedPoint> QueryHits(double x, double y, double tolerance)
    {
        var result = new List<IndexedPoint>();
        // The visited count is only required by Query's ref parameter; its value is thrown away.
        int visitedCount = 0;
        _root.Query(x, y, result, ref visitedCount, tolerance);
        return result;
    }

    public List<IndexedPoint> QueryElements(Bounds2D bounds, double tolerance)
    {
        var result = new List<IndexedPoint>();
        int visitedCount = 0;
        _root.Query(bounds, result, ref visitedCount, tolerance);
        return result;
    }

    public DelaunayMesher.QuadtreeDebugInfo GetDebugInfo()
    {
        int totalNodes = 0;
        int totalElements = 0;
        int maxDepthReached = 0;
        var histogram = new Dictionary<int, int>();
        // All counters start at zero and are filled in by the recursive walk from the root.
        _root.CollectDebugInfo(ref totalNodes, ref totalElements, ref maxDepthReached, histogram);
        return new DelaunayMesher.QuadtreeDebugInfo
        {
            TotalNodes = totalNodes,
            TotalElements = totalElements,
            MaxDepthReached = maxDepthReached,
            ElementCountHistogram = histogram
        };
    }

    private sealed partial class QuadtreeNode
    {
        public Bounds2D Source;
        public List<IndexedPoint> Items;
        public QuadtreeNode[] Children;
        public int Depth;
        private readonly int MaxElementsCount;
        private readonly int MaxDepth;

        public QuadtreeNode(Bounds2D source, int depth, int maxElementsCount, int maxDepth)
        {
            Source = source;
            Depth = depth;
            MaxElementsCount = maxElementsCount;
            MaxDepth = maxDepth;
            Items = new List<IndexedPoint>();
        }
    }

    public sealed class IndexedPoint
    {
        public double X { get; }
        public double Y { get; }
        public int Index { get; }

        public IndexedPoint(int index, double x, double y)
        {
            Index = index;
            X = x;
            Y = y;
        }
    }
}
