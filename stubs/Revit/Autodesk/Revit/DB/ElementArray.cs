// Stand-in for the host (Revit API): a list of elements.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementArray : IEnumerable<Element>
    {
        private readonly List<Element> _elements = new List<Element>();

        public void Append(Element element) => _elements.Add(element);

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsEmpty => _elements.Count == 0;

        public Element this[int index] => _elements[index];

        public int Size => _elements.Count;
    }
}
