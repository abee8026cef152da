// Stand-in for the host (Revit API): the results of an intersection.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : List<IntersectionResult>
    {
        public void Append(IntersectionResult result) => Add(result);

        public IntersectionResult get_Item(int index) => this[index];

        public int Size => Count;
    }
}
