// Stand-in for CGALDotNet (not served by NuGet): a constrained Delaunay triangulation of points in the plane, computed
// in plain C#: the Delaunay triangulation of the convex hull (Bowyer-Watson), the constraints forced in by edge flips,
// then the other edges flipped back to Delaunay. A constraint is split at the vertices lying on it; removing a vertex
// drops the constraints that end at it. Handles are vertex indices.
using System;
using System.Collections.Generic;
using System.Linq;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;

namespace CGALDotNet.Triangulations
{
    public class ConstrainedDelaunayTriangulation2<K>
    {
        private const double Epsilon = 1e-12;
        private List<Point2d> _vertices = new List<Point2d>();
        private List<Segment2d> _constraints = new List<Segment2d>();
        private List<int[]> _faces;
        private List<(int, int)> _constrainedEdges;

        public ConstrainedDelaunayTriangulation2()
        {
        }

        public ConstrainedDelaunayTriangulation2(Point2d[] points)
        {
            foreach (var point in points)
                Insert(point);
        }

        public int ConstrainedEdgeCount => Build()._constrainedEdges.Count;

        public ConstrainedDelaunayTriangulation2<K> Copy() =>
            new ConstrainedDelaunayTriangulation2<K> { _vertices = _vertices.ToList(), _constraints = _constraints.ToList() };

        public void GetConstraints(Segment2d[] segments, int count)
        {
            Build();
            for (int i = 0; i < count; i++)
                segments[i] = new Segment2d(_vertices[_constrainedEdges[i].Item1], _vertices[_constrainedEdges[i].Item2]);
        }

        public void GetTriangles(Triangle2d[] triangles, int count)
        {
            Build();
            for (int i = 0; i < count; i++)
                triangles[i] = new Triangle2d(_vertices[_faces[i][0]], _vertices[_faces[i][1]], _vertices[_faces[i][2]]);
        }

        public void GetVertices(TriVertex2[] vertices, int count)
        {
            for (int i = 0; i < count; i++)
                vertices[i] = new TriVertex2(_vertices[i], i);
        }

        /// <summary>A point already there is not added again.</summary>
        public void Insert(Point2d point)
        {
            if (_vertices.Contains(point))
                return;
            _vertices.Add(point);
            _faces = null;
        }

        public void InsertConstraint(Segment2d segment)
        {
            Insert(segment.A);
            Insert(segment.B);
            if (segment.A != segment.B && !_constraints.Any(c => c == segment || c.A == segment.B && c.B == segment.A))
                _constraints.Add(segment);
            _faces = null;
        }

        public bool MoveVertex(int index, Point2d point, out TriVertex2 vertex)
        {
            vertex = default;
            if (index < 0 || index >= _vertices.Count)
                return false;
            var old = _vertices[index];
            _vertices[index] = point;
            _constraints = _constraints.Select(c => new Segment2d(c.A == old ? point : c.A, c.B == old ? point : c.B)).ToList();
            vertex = new TriVertex2(point, index);
            _faces = null;
            return true;
        }

        public bool RemoveVertex(int index)
        {
            if (index < 0 || index >= _vertices.Count)
                return false;
            var point = _vertices[index];
            _vertices.RemoveAt(index);
            _constraints.RemoveAll(c => c.A == point || c.B == point);
            _faces = null;
            return true;
        }

        public int TriangleCount => Build()._faces.Count;

        public int VertexCount => _vertices.Count;

        private ConstrainedDelaunayTriangulation2<K> Build()
        {
            if (_faces != null)
                return this;
            _constrainedEdges = SplitConstraints();
            _faces = _vertices.Count < 3 ? new List<int[]>() : Delaunay();
            if (_faces.Count > 0)
            {
                var constrained = new HashSet<long>(_constrainedEdges.Select(e => Key(e.Item1, e.Item2)));
                var edges = EdgeMap();
                foreach (var (a, b) in _constrainedEdges)
                    ForceEdge(a, b, edges);
                MakeDelaunay(edges, constrained);
            }
            return this;
        }

        /// <summary>Each constraint as the vertex-to-vertex pieces it runs through, once each.</summary>
        private List<(int, int)> SplitConstraints()
        {
            var index = _vertices.Select((p, i) => (p, i)).ToDictionary(x => x.p, x => x.i);
            var pieces = new List<(int, int)>();
            var seen = new HashSet<long>();
            foreach (var c in _constraints)
            {
                var length = Math.Sqrt((c.B.x - c.A.x) * (c.B.x - c.A.x) + (c.B.y - c.A.y) * (c.B.y - c.A.y));
                var on = _vertices.Where(p => p != c.A && p != c.B && Distance(c.Closest(p, out var t), p) < 1e-9 * Math.Max(1, length) && t > 0 && t < 1)
                    .OrderBy(p => { c.Closest(p, out var t); return t; });
                var chain = new[] { c.A }.Concat(on).Concat(new[] { c.B }).Select(p => index[p]).ToList();
                for (int i = 0; i + 1 < chain.Count; i++)
                    if (seen.Add(Key(chain[i], chain[i + 1])))
                        pieces.Add((chain[i], chain[i + 1]));
            }
            return pieces;
        }

        private static double Distance(Point2d a, Point2d b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        private static long Key(int a, int b) => a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;

        private Point2d P(int i) => _vertices[i];

        private double Orient(int a, int b, int c) => Orient(P(a), P(b), P(c));

        private static double Orient(Point2d a, Point2d b, Point2d c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

        /// <summary>True when d lies inside the circle through the counterclockwise a, b, c.</summary>
        private static bool InCircle(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            double ax = a.x - d.x, ay = a.y - d.y, bx = b.x - d.x, by = b.y - d.y, cx = c.x - d.x, cy = c.y - d.y;
            return (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay) > Epsilon;
        }

        private int[] Ccw(int a, int b, int c) => Orient(a, b, c) > 0 ? new[] { a, b, c } : new[] { a, c, b };

        /// <summary>Bowyer-Watson inside a triangle far around the points; the faces touching its corners are dropped.</summary>
        private List<int[]> Delaunay()
        {
            double minX = _vertices.Min(p => p.x), maxX = _vertices.Max(p => p.x), minY = _vertices.Min(p => p.y), maxY = _vertices.Max(p => p.y);
            double size = Math.Max(Math.Max(maxX - minX, maxY - minY), 1) * 1e4, cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
            int n = _vertices.Count;
            var points = _vertices.Concat(new[] { new Point2d(cx - size, cy - size), new Point2d(cx + size, cy - size), new Point2d(cx, cy + size) }).ToList();
            var faces = new List<int[]> { new[] { n, n + 1, n + 2 } };
            for (int i = 0; i < n; i++)
            {
                var bad = faces.Where(f => InCircle(points[f[0]], points[f[1]], points[f[2]], points[i])).ToList();
                var boundary = bad.SelectMany(f => new[] { (f[0], f[1]), (f[1], f[2]), (f[2], f[0]) })
                    .GroupBy(e => Key(e.Item1, e.Item2)).Where(g => g.Count() == 1).Select(g => g.First()).ToList();
                faces.RemoveAll(bad.Contains);
                faces.AddRange(boundary.Select(e => new[] { e.Item1, e.Item2, i }));
            }
            return faces.Where(f => f.All(v => v < n) && Orient(f[0], f[1], f[2]) > Epsilon).ToList();
        }

        private Dictionary<long, List<int[]>> EdgeMap()
        {
            var edges = new Dictionary<long, List<int[]>>();
            foreach (var f in _faces)
                AddFace(edges, f);
            return edges;
        }

        private static void AddFace(Dictionary<long, List<int[]>> edges, int[] f)
        {
            for (int i = 0; i < 3; i++)
            {
                var key = Key(f[i], f[(i + 1) % 3]);
                if (!edges.TryGetValue(key, out var list))
                    edges[key] = list = new List<int[]>();
                list.Add(f);
            }
        }

        private static void RemoveFace(Dictionary<long, List<int[]>> edges, int[] f)
        {
            for (int i = 0; i < 3; i++)
            {
                var key = Key(f[i], f[(i + 1) % 3]);
                edges[key].Remove(f);
                if (edges[key].Count == 0)
                    edges.Remove(key);
            }
        }

        private static int Third(int[] f, int a, int b) => f.First(v => v != a && v != b);

        /// <summary>Replaces the two faces on the edge u-v by the two on the other diagonal; false when they do not make a convex quad.</summary>
        private bool Flip(Dictionary<long, List<int[]>> edges, int u, int v)
        {
            if (!edges.TryGetValue(Key(u, v), out var pair) || pair.Count != 2)
                return false;
            int[] f1 = pair[0], f2 = pair[1];
            int w = Third(f1, u, v), x = Third(f2, u, v);
            if (Orient(w, x, u) * Orient(w, x, v) >= 0 || Orient(u, v, w) * Orient(u, v, x) >= 0)
                return false;
            RemoveFace(edges, f1);
            RemoveFace(edges, f2);
            _faces.Remove(f1);
            _faces.Remove(f2);
            foreach (var f in new[] { Ccw(w, x, u), Ccw(w, x, v) })
            {
                _faces.Add(f);
                AddFace(edges, f);
            }
            return true;
        }

        private bool Crosses(int a, int b, int u, int v) =>
            u != a && u != b && v != a && v != b && Orient(a, b, u) * Orient(a, b, v) < 0 && Orient(u, v, a) * Orient(u, v, b) < 0;

        /// <summary>Flips the edges that cross a-b until a-b is an edge.</summary>
        private void ForceEdge(int a, int b, Dictionary<long, List<int[]>> edges)
        {
            for (int guard = 0; guard < 100000 && !edges.ContainsKey(Key(a, b)); guard++)
            {
                var crossing = edges.Keys.Select(k => ((int)(k >> 32), (int)(k & 0xffffffff))).Where(e => Crosses(a, b, e.Item1, e.Item2)).ToList();
                if (crossing.Count == 0 || !crossing.Any(e => Flip(edges, e.Item1, e.Item2)))
                    return;
            }
        }

        /// <summary>Lawson's flips of every edge that is not a constraint until each is locally Delaunay.</summary>
        private void MakeDelaunay(Dictionary<long, List<int[]>> edges, HashSet<long> constrained)
        {
            bool flipped = true;
            for (int guard = 0; flipped && guard < 1000; guard++)
            {
                flipped = false;
                foreach (var key in edges.Keys.ToList())
                {
                    if (constrained.Contains(key) || !edges.TryGetValue(key, out var pair) || pair.Count != 2)
                        continue;
                    int u = (int)(key >> 32), v = (int)(key & 0xffffffff);
                    var f1 = pair[0];
                    int x = Third(pair[1], u, v);
                    if (InCircle(P(f1[0]), P(f1[1]), P(f1[2]), P(x)) && Flip(edges, u, v))
                        flipped = true;
                }
            }
        }
    }
}
