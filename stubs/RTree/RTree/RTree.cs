// Stand-in for the RTree library: a spatial index of items by their boxes (a plain search over the boxes held).
using System.Collections.Generic;
using System.Linq;

namespace RTree
{
    public class RTree<T>
    {
        private readonly List<KeyValuePair<Rectangle, T>> _entries = new List<KeyValuePair<Rectangle, T>>();

        public void Add(Rectangle r, T item) => _entries.Add(new KeyValuePair<Rectangle, T>(r, item));

        /// <summary>The items whose boxes lie wholly inside r.</summary>
        public List<T> Contains(Rectangle r) => _entries.Where(e => e.Key.containedBy(r)).Select(e => e.Value).ToList();

        public int Count => _entries.Count;

        /// <summary>The box around every item held; null while the tree is empty.</summary>
        public Rectangle getBounds() => _entries.Count == 0 ? null : _entries.Select(e => e.Key).Aggregate((a, b) => a.union(b));

        /// <summary>The items whose boxes meet r.</summary>
        public List<T> Intersects(Rectangle r) => _entries.Where(e => e.Key.intersects(r)).Select(e => e.Value).ToList();
    }
}
