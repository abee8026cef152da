// Stand-in for the host (Revit API): a list of references.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferenceArray : System.Collections.IEnumerable
    {
        private readonly List<Reference> _references = new List<Reference>();

        public void Append(Reference reference) => _references.Add(reference);

        public System.Collections.IEnumerator GetEnumerator() => _references.GetEnumerator();

        public int Size => _references.Count;

        public Reference get_Item(int index) => _references[index];
    }
}
