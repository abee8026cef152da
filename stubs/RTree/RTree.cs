// Stand-in for the RTree library: a spatial index of items keyed by boxes, searched by box overlap.
using System.Collections.Generic;
using System.Linq;

namespace RTree
{
	public class RTree<T>
	{
		private readonly List<KeyValuePair<Rectangle, T>> entries = new List<KeyValuePair<Rectangle, T>>();

		public void Add(Rectangle rectangle, T item)
		{
			entries.Add(new KeyValuePair<Rectangle, T>(rectangle, item));
		}

		public List<T> Intersects(Rectangle rectangle)
		{
			return entries.Where(e => e.Key.Intersects(rectangle)).Select(e => e.Value).ToList();
		}
	}
}
