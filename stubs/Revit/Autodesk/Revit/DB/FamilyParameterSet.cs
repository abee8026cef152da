// Stand-in for the host (Revit API): the parameters of a family document, as a set.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyParameterSet : List<FamilyParameter>
    {
        public bool IsEmpty => Count == 0;

        public int Size => Count;
    }
}
