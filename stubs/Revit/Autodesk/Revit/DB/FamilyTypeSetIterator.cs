// Stand-in for the host (Revit API): steps through the types of a family document.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyTypeSetIterator : IEnumerator
    {
        private readonly List<FamilyType> _types;
        private int _index = -1;

        internal FamilyTypeSetIterator(IEnumerable<FamilyType> types)
        {
            _types = new List<FamilyType>(types);
        }

        public object Current => _types[_index];

        public bool MoveNext() => ++_index < _types.Count;

        public void Reset() => _index = -1;
    }
}
