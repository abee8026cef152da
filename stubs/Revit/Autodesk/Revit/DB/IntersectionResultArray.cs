// Stand-in for the host (Revit API): the results of an intersection.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : List<IntersectionResult>
    {
        public void Append(IntersectionResult result) => Add(result);

        public int Size => Count;
    }
}
