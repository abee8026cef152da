// Stand-in for the host (Revit API): an array of references.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ReferenceArray : List<Reference>
    {
        public int Size => Count;
    }
}
