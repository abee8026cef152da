// Stand-in for the RTree library: a spatial index of items by box; this replacement scans its entries.
using System.Collections.Generic;
using System.Linq;

namespace RTree
{
    public class RTree<T>
    {
        private readonly List<KeyValuePair<Rectangle, T>> _entries = new List<KeyValuePair<Rectangle, T>>();

        public void Add(Rectangle rectangle, T item) => _entries.Add(new KeyValuePair<Rectangle, T>(rectangle, item));

        /// <summary>The items whose boxes lie wholly inside the rectangle.</summary>
        public List<T> Contains(Rectangle rectangle) => _entries.Where(e => rectangle.Contains(e.Key)).Select(e => e.Value).ToList();

        public int Count => _entries.Count;

        /// <summary>Removes the item stored under that box; false when there is none.</summary>
        public bool Delete(Rectangle rectangle, T item)
        {
            var index = _entries.FindIndex(e => EqualityComparer<T>.Default.Equals(e.Value, item) && e.Key.Contains(rectangle) && rectangle.Contains(e.Key));
            if (index < 0)
                return false;
            _entries.RemoveAt(index);
            return true;
        }

        /// <summary>The box around every item, or null when the tree is empty.</summary>
        public Rectangle getBounds() => _entries.Count == 0 ? null : new Rectangle(
            _entries.Min(e => e.Key.Min[0]), _entries.Min(e => e.Key.Min[1]), _entries.Max(e => e.Key.Max[0]),
            _entries.Max(e => e.Key.Max[1]), _entries.Min(e => e.Key.Min[2]), _entries.Max(e => e.Key.Max[2]));

        public List<T> Intersects(Rectangle rectangle) => _entries.Where(e => e.Key.Intersects(rectangle)).Select(e => e.Value).ToList();
    }
}
