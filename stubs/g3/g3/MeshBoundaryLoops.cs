// Stand-in for geometry3Sharp (g3): the boundary loops of a mesh (its edges with one triangle, chained end to end).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class MeshBoundaryLoops : IEnumerable<EdgeLoop>
    {
        private readonly DMesh3 _mesh;
        private readonly List<EdgeLoop> _loops = new List<EdgeLoop>();

        public MeshBoundaryLoops(DMesh3 mesh, bool bAutoCompute = true)
        {
            _mesh = mesh;
            if (bAutoCompute)
                Compute();
        }

        public bool Compute()
        {
            _loops.Clear();
            var next = _mesh.Edges().Where(e => e.d == -1).ToDictionary(e => StartOf(e), e => EndOf(e));
            while (next.Count > 0)
            {
                int start = next.Keys.First();
                var vertices = new List<int>();
                int v = start;
                while (next.TryGetValue(v, out int w))
                {
                    vertices.Add(v);
                    next.Remove(v);
                    v = w;
                }
                _loops.Add(new EdgeLoop { Vertices = vertices.ToArray() });
            }
            return true;
        }

        public IEnumerator<EdgeLoop> GetEnumerator() => _loops.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // A boundary edge runs the way its one triangle goes round.
        private int StartOf(Index4i e) => Runs(e) ? e.a : e.b;

        private int EndOf(Index4i e) => Runs(e) ? e.b : e.a;

        private bool Runs(Index4i e)
        {
            Index3i t = _mesh.GetTriangle(e.c);
            return (t.a == e.a && t.b == e.b) || (t.b == e.a && t.c == e.b) || (t.c == e.a && t.a == e.b);
        }
    }

}
