// Stand-in for the host (Revit API): the points where two curves meet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : IEnumerable<IntersectionResult>
    {
        private readonly List<IntersectionResult> _results = new List<IntersectionResult>();

        public void Append(IntersectionResult result) => _results.Add(result);

        public IEnumerator<IntersectionResult> GetEnumerator() => _results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsEmpty => _results.Count == 0;

        public int Size => _results.Count;

        public IntersectionResult get_Item(int index) => _results[index];
    }
}
