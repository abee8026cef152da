// Stand-in for the host (Revit API): a list of elements that can be combined into one geometry.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CombinableElementArray : IEnumerable
    {
        private readonly List<CombinableElement> _items = new List<CombinableElement>();

        public void Append(CombinableElement item) => _items.Add(item);

        public int Size => _items.Count;

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}
