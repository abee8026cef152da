// Stand-in for geometry3Sharp (g3): the cut of a mesh by a plane, as chains of the points where the plane
// crosses the mesh's edges: closed chains in CutLoops, open ones in CutSpans. The mesh itself is not trimmed.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class MeshPlaneCut
    {
        public DMesh3 Mesh;
        public Vector3d PlaneOrigin;
        public Vector3d PlaneNormal;
        public List<EdgeSpan> CutSpans = new List<EdgeSpan>();
        public List<DCurve3> CutLoops = new List<DCurve3>();

        public MeshPlaneCut(DMesh3 mesh, Vector3d origin, Vector3d normal)
        {
            Mesh = mesh;
            PlaneOrigin = origin;
            PlaneNormal = normal;
        }

        public bool Cut()
        {
            // Each crossed edge (its two vertex ids) gives one point; each crossed triangle joins two of them.
            var points = new Dictionary<(int, int), Vector3d>();
            var links = new Dictionary<(int, int), List<(int, int)>>();
            foreach (var t in Mesh.Triangles())
            {
                var crossed = new List<(int, int)>();
                foreach (var (a, b) in new[] { (t.a, t.b), (t.b, t.c), (t.c, t.a) })
                {
                    double da = (Mesh.GetVertex(a) - PlaneOrigin).Dot(PlaneNormal);
                    double db = (Mesh.GetVertex(b) - PlaneOrigin).Dot(PlaneNormal);
                    if ((da < 0) == (db < 0))
                        continue;
                    var key = a < b ? (a, b) : (b, a);
                    double s = da / (da - db);
                    points[key] = Mesh.GetVertex(a) + s * (Mesh.GetVertex(b) - Mesh.GetVertex(a));
                    crossed.Add(key);
                }
                if (crossed.Count != 2)
                    continue;
                foreach (var (from, to) in new[] { (crossed[0], crossed[1]), (crossed[1], crossed[0]) })
                {
                    if (!links.TryGetValue(from, out var list))
                        links[from] = list = new List<(int, int)>();
                    list.Add(to);
                }
            }

            var visited = new HashSet<(int, int)>();
            // Open chains start at a point with one neighbour; what is left are closed loops.
            foreach (var start in links.Keys.Where(k => links[k].Count == 1).Concat(links.Keys).ToList())
            {
                if (visited.Contains(start))
                    continue;
                var chain = new List<(int, int)> { start };
                visited.Add(start);
                var current = start;
                while (true)
                {
                    var next = links[current].Where(n => !visited.Contains(n)).Select(n => ((int, int)?)n).FirstOrDefault();
                    if (next == null)
                        break;
                    current = next.Value;
                    visited.Add(current);
                    chain.Add(current);
                }
                bool closed = chain.Count > 2 && links[chain.Last()].Contains(start);
                if (closed)
                    CutLoops.Add(new DCurve3(chain.Select(k => points[k]), true));
                else
                    CutSpans.Add(new EdgeSpan { Vertices = chain.Select(k => points[k]).ToList() });
            }
            return true;
        }
    }
}
