// Stand-in for the host (Revit API): the types of a family document.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyTypeSet : IEnumerable<FamilyType>
    {
        internal FamilyTypeSet(IEnumerable<FamilyType> types)
        {
            _types = new List<FamilyType>(types);
        }

        public FamilyTypeSetIterator ForwardIterator() => new FamilyTypeSetIterator(_types);

        public IEnumerator<FamilyType> GetEnumerator() => _types.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsEmpty => _types.Count == 0;

        public int Size => _types.Count;

        private readonly List<FamilyType> _types;
    }
}
