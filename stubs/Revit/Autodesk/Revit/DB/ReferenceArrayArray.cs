// Stand-in for the host (Revit API): a list of reference arrays (the profiles of a loft).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferenceArrayArray : List<ReferenceArray>
    {
        public void Append(ReferenceArray array) => Add(array);

        public int Size => Count;
    }
}
