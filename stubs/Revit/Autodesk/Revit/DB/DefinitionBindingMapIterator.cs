// Stand-in for the host (Revit API): walks the definitions of a BindingMap and their bindings.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DefinitionBindingMapIterator
    {
        private readonly IList<KeyValuePair<Definition, Binding>> _entries;
        private int _index = -1;

        internal DefinitionBindingMapIterator(IList<KeyValuePair<Definition, Binding>> entries)
        {
            _entries = entries;
        }

        public object Current => _entries[_index].Value;

        public Definition Key => _entries[_index].Key;

        public bool MoveNext() => ++_index < _entries.Count;
    }
}
