// Stand-in for the host (Revit API): the points where two pieces of geometry meet.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : System.Collections.IEnumerable
    {
        private readonly List<IntersectionResult> _results = new List<IntersectionResult>();

        public void Append(IntersectionResult result) => _results.Add(result);

        public System.Collections.IEnumerator GetEnumerator() => _results.GetEnumerator();

        public int Size => _results.Count;

        public IntersectionResult this[int index] => _results[index];
    }
}
