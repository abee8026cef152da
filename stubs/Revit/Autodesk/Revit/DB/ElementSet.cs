// Stand-in for the host (Revit API): a set of elements.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();

        public void Clear() => _items.Clear();

        public bool Contains(Element item) => _items.Contains(item);

        public int Erase(Element item) => _items.Remove(item) ? 1 : 0;

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public bool Insert(Element item)
        {
            if (_items.Contains(item))
                return false;
            _items.Add(item);
            return true;
        }

        public bool IsEmpty => _items.Count == 0;

        public int Size => _items.Count;
    }
}
