// Stand-in for the host (Revit API): a list of edges (one loop of a face).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : System.Collections.IEnumerable
    {
        private readonly List<Edge> _edges = new List<Edge>();

        public void Append(Edge edge) => _edges.Add(edge);

        public System.Collections.IEnumerator GetEnumerator() => _edges.GetEnumerator();

        public int Size => _edges.Count;
    }
}
