// Stand-in for geometry3Sharp (g3): triangulates a polygon with holes (each hole is bridged into the outer loop,
// then ears are clipped); the mesh lies at z = 0.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class TriangulatedPolygonGenerator
    {
        public GeneralPolygon2d Polygon;

        private readonly List<Vector2d> points = new List<Vector2d>();
        private readonly List<Index3i> triangles = new List<Index3i>();

        public TriangulatedPolygonGenerator Generate()
        {
            points.Clear();
            triangles.Clear();
            List<int> ring = AddLoop(Polygon.Outer, counterClockwise: true);
            foreach (Polygon2d hole in Polygon.Holes.OrderByDescending(h => h.Vertices.Max(v => v.x)))
                ring = Bridge(ring, AddLoop(hole, counterClockwise: false));
            ClipEars(ring);
            return this;
        }

        public DMesh3 MakeDMesh()
        {
            var mesh = new DMesh3();
            foreach (Vector2d p in points)
                mesh.AppendVertex(new Vector3d(p.x, p.y, 0));
            foreach (Index3i t in triangles)
                mesh.AppendTriangle(t);
            return mesh;
        }

        private List<int> AddLoop(Polygon2d polygon, bool counterClockwise)
        {
            var loop = new List<int>();
            foreach (Vector2d v in polygon.Vertices)
            {
                points.Add(v);
                loop.Add(points.Count - 1);
            }
            if ((polygon.SignedArea > 0) != counterClockwise)
                loop.Reverse();
            return loop;
        }

        /// <summary>Joins the hole to the ring through its rightmost vertex and the nearest ring vertex it can see.</summary>
        private List<int> Bridge(List<int> ring, List<int> hole)
        {
            int h = hole.OrderByDescending(i => points[i].x).First();
            var edges = Edges(ring).Concat(Edges(hole)).ToList();
            int v = ring.OrderBy(i => points[i].Distance(points[h]))
                .FirstOrDefault(i => !edges.Any(e => e.Item1 != i && e.Item2 != i && e.Item1 != h && e.Item2 != h && Cross(points[i], points[h], points[e.Item1], points[e.Item2])));
            int at = ring.IndexOf(v);
            int from = hole.IndexOf(h);
            var joined = ring.Take(at + 1).ToList();
            for (int k = 0; k <= hole.Count; k++)
                joined.Add(hole[(from + k) % hole.Count]);
            joined.Add(v);
            joined.AddRange(ring.Skip(at + 1));
            return joined;
        }

        private void ClipEars(List<int> ring)
        {
            var left = new List<int>(ring);
            while (left.Count > 3)
            {
                int ear = -1;
                for (int k = 0; k < left.Count && ear < 0; k++)
                {
                    Vector2d a = points[left[(k + left.Count - 1) % left.Count]], b = points[left[k]], c = points[left[(k + 1) % left.Count]];
                    if ((b - a).Cross(c - b) <= 0)
                        continue;
                    bool empty = left.Select(i => points[i]).All(p => p == a || p == b || p == c || !Inside(p, a, b, c));
                    if (empty)
                        ear = k;
                }
                if (ear < 0)
                    return;
                triangles.Add(new Index3i(left[(ear + left.Count - 1) % left.Count], left[ear], left[(ear + 1) % left.Count]));
                left.RemoveAt(ear);
            }
            if (left.Count == 3)
                triangles.Add(new Index3i(left[0], left[1], left[2]));
        }

        private static IEnumerable<(int, int)> Edges(List<int> loop) => loop.Select((p, k) => (p, loop[(k + 1) % loop.Count]));

        private static bool Inside(Vector2d p, Vector2d a, Vector2d b, Vector2d c) =>
            (b - a).Cross(p - a) > 0 && (c - b).Cross(p - b) > 0 && (a - c).Cross(p - c) > 0;

        /// <summary>Whether segments pq and rs cross at a point inside both.</summary>
        private static bool Cross(Vector2d p, Vector2d q, Vector2d r, Vector2d s)
        {
            double d1 = (q - p).Cross(r - p), d2 = (q - p).Cross(s - p), d3 = (s - r).Cross(p - r), d4 = (s - r).Cross(q - r);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }
    }
}
