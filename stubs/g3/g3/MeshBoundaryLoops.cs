// Stand-in for geometry3Sharp (g3): the boundary loops of a mesh, chained from the triangle edges that no other triangle shares.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class MeshBoundaryLoops : IEnumerable<EdgeLoop>
    {
        public List<EdgeLoop> Loops = new List<EdgeLoop>();

        public MeshBoundaryLoops(DMesh3 mesh, bool bAutoCompute = true)
        {
            Mesh = mesh;
            if (bAutoCompute)
                Compute();
        }

        public DMesh3 Mesh { get; }

        public bool Compute()
        {
            var directed = new HashSet<(int, int)>();
            foreach (Index3i t in Mesh.Triangles())
            {
                directed.Add((t.a, t.b));
                directed.Add((t.b, t.c));
                directed.Add((t.c, t.a));
            }
            // A boundary edge runs one way only; following it from each start vertex walks the loop.
            var next = new Dictionary<int, int>();
            foreach (var (p, q) in directed.Where(e => !directed.Contains((e.Item2, e.Item1))))
                next[p] = q;
            Loops = new List<EdgeLoop>();
            var used = new HashSet<int>();
            foreach (int start in next.Keys.ToList())
            {
                if (used.Contains(start))
                    continue;
                var loop = new List<int>();
                int v = start;
                while (used.Add(v))
                {
                    loop.Add(v);
                    if (!next.TryGetValue(v, out v))
                        break;
                }
                Loops.Add(new EdgeLoop { Vertices = loop.ToArray() });
            }
            return true;
        }

        public IEnumerator<EdgeLoop> GetEnumerator() => Loops.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
