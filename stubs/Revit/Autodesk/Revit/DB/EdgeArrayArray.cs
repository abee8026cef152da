// Stand-in for the host (Revit API): the edge loops of a face.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class EdgeArrayArray : System.Collections.IEnumerable
    {
        private readonly List<EdgeArray> _loops = new List<EdgeArray>();

        public void Append(EdgeArray loop) => _loops.Add(loop);

        public System.Collections.IEnumerator GetEnumerator() => _loops.GetEnumerator();

        public int Size => _loops.Count;
    }
}
