// Stand-in for the host (Revit API): a set of parameters.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _items = new List<Parameter>();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public bool Insert(Parameter item)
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
