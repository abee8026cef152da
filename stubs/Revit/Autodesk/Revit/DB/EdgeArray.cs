// Stand-in for the host (Revit API): a list of edges.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : IEnumerable<Edge>
    {
        private readonly List<Edge> _edges = new List<Edge>();

        public void Append(Edge edge) => _edges.Add(edge);

        public IEnumerator<Edge> GetEnumerator() => _edges.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Size => _edges.Count;
    }
}
