// Stand-in for the RTree library: a spatial index of items by box; this replacement scans its entries.
using System.Collections.Generic;
using System.Linq;

namespace RTree
{
    public class RTree<T>
    {
        private readonly List<KeyValuePair<Rectangle, T>> _entries = new List<KeyValuePair<Rectangle, T>>();

        public void Add(Rectangle rectangle, T item) => _entries.Add(new KeyValuePair<Rectangle, T>(rectangle, item));

        public int Count => _entries.Count;

        public List<T> Intersects(Rectangle rectangle) => _entries.Where(e => e.Key.Intersects(rectangle)).Select(e => e.Value).ToList();
    }
}
