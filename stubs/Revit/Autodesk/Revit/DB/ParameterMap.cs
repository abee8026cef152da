// Stand-in for the host (Revit API): the parameters of an element, by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ParameterMap : IEnumerable
    {
        private readonly List<Parameter> _items;

        internal ParameterMap(IEnumerable<Parameter> parameters)
        {
            _items = parameters.ToList();
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public int Size => _items.Count;
    }
}
