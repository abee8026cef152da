// Stand-in for the host (Revit API): a list of references.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferenceArray : List<Reference>
    {
        public void Append(Reference reference) => Add(reference);

        public int Size => Count;

        public Reference get_Item(int index) => this[index];
    }
}
