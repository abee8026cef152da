using System.Collections.Generic;

internal sealed partial class QuadtreeIndex
{
    /// <summary>
    /// A node keeps its points until it holds more than MaxElementsCount and is above MaxDepth;
    /// then it splits into four quarters of its bounds and hands each point to the quarter that
    /// contains it (a point on a shared edge goes to the first such quarter).
    /// </summary>
    private sealed partial class QuadtreeNode
    {
        public void Insert(IndexedPoint point)
        {
            if (Children != null)
            {
                ChildFor(point).Insert(point);
                return;
            }
            Items.Add(point);
            if (Items.Count > MaxElementsCount && Depth < MaxDepth)
                Split();
        }

        /// <summary>
        /// Adds the points within the tolerance of (x, y) to the result.
        /// </summary>
        public void Query(double x, double y, List<IndexedPoint> result, ref int visitedCount, double tolerance)
        {
            visitedCount++;
            if (!Source.Inflate(tolerance).Contains(x, y))
                return;
            if (Children != null)
            {
                foreach (var child in Children)
                    child.Query(x, y, result, ref visitedCount, tolerance);
                return;
            }
            foreach (var item in Items)
            {
                double dx = item.X - x;
                double dy = item.Y - y;
                if (dx * dx + dy * dy <= tolerance * tolerance)
                    result.Add(item);
            }
        }

        /// <summary>
        /// Adds the points inside the bounds grown by the tolerance to the result.
        /// </summary>
        public void Query(Bounds2D bounds, List<IndexedPoint> result, ref int visitedCount, double tolerance)
        {
            visitedCount++;
            var area = bounds.Inflate(tolerance);
            if (!Source.Intersects(area))
                return;
            if (Children != null)
            {
                foreach (var child in Children)
                    child.Query(bounds, result, ref visitedCount, tolerance);
                return;
            }
            foreach (var item in Items)
            {
                if (area.Contains(item.X, item.Y))
                    result.Add(item);
            }
        }

        public void CollectDebugInfo(ref int totalNodes, ref int totalElements, ref int maxDepthReached, Dictionary<int, int> histogram)
        {
            totalNodes++;
            if (Depth > maxDepthReached)
                maxDepthReached = Depth;
            if (Children != null)
            {
                foreach (var child in Children)
                    child.CollectDebugInfo(ref totalNodes, ref totalElements, ref maxDepthReached, histogram);
                return;
            }
            totalElements += Items.Count;
            histogram.TryGetValue(Items.Count, out int count);
            histogram[Items.Count] = count + 1;
        }

        private void Split()
        {
            double midX = (Source.MinX + Source.MaxX) / 2.0;
            double midY = (Source.MinY + Source.MaxY) / 2.0;
            Children = new[]
            {
                new QuadtreeNode(new Bounds2D(Source.MinX, Source.MinY, midX, midY), Depth + 1, MaxElementsCount, MaxDepth),
                new QuadtreeNode(new Bounds2D(midX, Source.MinY, Source.MaxX, midY), Depth + 1, MaxElementsCount, MaxDepth),
                new QuadtreeNode(new Bounds2D(Source.MinX, midY, midX, Source.MaxY), Depth + 1, MaxElementsCount, MaxDepth),
                new QuadtreeNode(new Bounds2D(midX, midY, Source.MaxX, Source.MaxY), Depth + 1, MaxElementsCount, MaxDepth)
            };
            foreach (var item in Items)
                ChildFor(item).Insert(item);
            Items = new List<IndexedPoint>();
        }

        private QuadtreeNode ChildFor(IndexedPoint point)
        {
            foreach (var child in Children)
            {
                if (child.Source.Contains(point.X, point.Y))
                    return child;
            }
            // A point outside the node's bounds goes to the nearest quarter.
            int column = point.X < (Source.MinX + Source.MaxX) / 2.0 ? 0 : 1;
            int row = point.Y < (Source.MinY + Source.MaxY) / 2.0 ? 0 : 2;
            return Children[row + column];
        }
    }
}
