// Stand-in for geometry3Sharp (g3): an indexed triangle mesh whose vertices and triangles can be removed.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class DMesh3
    {
        private readonly List<Vector3d?> _vertices = new List<Vector3d?>();
        private readonly List<Index3i?> _triangles = new List<Index3i?>();

        public const int InvalidID = -1;

        public DMesh3()
        {
        }

        /// <summary>A copy; with bCompact the removed vertices and triangles are left out and the ids renumbered.</summary>
        public DMesh3(DMesh3 copy, bool bCompact = false)
        {
            if (!bCompact)
            {
                _vertices.AddRange(copy._vertices);
                _triangles.AddRange(copy._triangles);
                return;
            }
            var map = new Dictionary<int, int>();
            foreach (int vid in copy.VertexIndices())
                map[vid] = AppendVertex(copy.GetVertex(vid));
            foreach (var t in copy.Triangles())
                AppendTriangle(map[t.a], map[t.b], map[t.c]);
        }

        public Vector3d GetTriVertex(int tid, int j) => GetVertex(_triangles[tid].Value[j]);

        /// <summary>Removes the triangle; with bRemoveIsolatedVertices, its vertices that no other triangle uses go too.</summary>
        public MeshResult RemoveTriangle(int tID, bool bRemoveIsolatedVertices = true, bool bPreserveManifold = false)
        {
            if (tID < 0 || tID >= _triangles.Count || !_triangles[tID].HasValue)
                return MeshResult.Failed_NotATriangle;
            Index3i t = _triangles[tID].Value;
            _triangles[tID] = null;
            if (bRemoveIsolatedVertices)
                foreach (int vid in t.array)
                    if (!TriangleIndices().Any(other => Uses(_triangles[other].Value, vid)))
                        _vertices[vid] = null;
            return MeshResult.Ok;
        }

        /// <summary>Edges are derived from the triangles here, so there is nothing to rebuild.</summary>
        public void RebuildFromEdgeRefcounts()
        {
        }

        /// <summary>Normals, colours, uvs and triangle groups are not kept.</summary>
        public DMesh3(bool bWantNormals, bool bWantColors = false, bool bWantUVs = false, bool bWantTriGroups = false)
        {
        }

        public int AppendTriangle(Index3i t)
        {
            _triangles.Add(t);
            return _triangles.Count - 1;
        }

        public int AppendTriangle(int v0, int v1, int v2) => AppendTriangle(new Index3i(v0, v1, v2));

        public int AppendVertex(Vector3d v)
        {
            _vertices.Add(v);
            return _vertices.Count - 1;
        }

        /// <summary>The position only: normals are not kept.</summary>
        public int AppendVertex(NewVertexInfo info) => AppendVertex(info.v);

        /// <summary>Stand-in only: merges vertex b into a at their midpoint, dropping the triangles that used both.</summary>
        internal void CollapseEdge(int a, int b)
        {
            Vector3d pa = GetVertex(a), pb = GetVertex(b);
            _vertices[a] = new Vector3d((pa.x + pb.x) / 2, (pa.y + pb.y) / 2, (pa.z + pb.z) / 2);
            for (int tid = 0; tid < _triangles.Count; tid++)
            {
                if (!_triangles[tid].HasValue || !Uses(_triangles[tid].Value, b))
                    continue;
                Index3i t = _triangles[tid].Value;
                _triangles[tid] = Uses(t, a) ? (Index3i?)null : new Index3i(t.a == b ? a : t.a, t.b == b ? a : t.b, t.c == b ? a : t.c);
            }
            _vertices[b] = null;
        }

        public List<Index4i> Edges()
        {
            var edges = new Dictionary<(int, int), Index4i>();
            foreach (int tid in TriangleIndices())
            {
                Index3i t = _triangles[tid].Value;
                foreach (var (p, q) in new[] { (t.a, t.b), (t.b, t.c), (t.c, t.a) })
                {
                    var key = p < q ? (p, q) : (q, p);
                    edges[key] = edges.TryGetValue(key, out Index4i e) ? new Index4i(e.a, e.b, e.c, tid) : new Index4i(key.Item1, key.Item2, tid, -1);
                }
            }
            return edges.Values.ToList();
        }

        public IEnumerable<int> EdgeIndices() => Enumerable.Range(0, Edges().Count);

        public Index4i GetEdge(int eid) => Edges()[eid];

        public Index3i GetTriangle(int tID) => _triangles[tID].Value;

        public Vector3d GetTriNormal(int tid)
        {
            Index3i t = _triangles[tid].Value;
            Vector3d a = GetVertex(t.a), b = GetVertex(t.b), c = GetVertex(t.c);
            return (b - a).Cross(c - a).Normalized;
        }

        public void GetTriVertices(int tID, ref Vector3d v0, ref Vector3d v1, ref Vector3d v2)
        {
            Index3i t = _triangles[tID].Value;
            v0 = GetVertex(t.a);
            v1 = GetVertex(t.b);
            v2 = GetVertex(t.c);
        }

        public Vector3d GetVertex(int vid) => _vertices[vid].Value;

        /// <summary>Adds to triangles the ids of the triangles that use the vertex.</summary>
        public void GetVtxTriangles(int vid, List<int> triangles, bool bUseOrientation) =>
            triangles.AddRange(TriangleIndices().Where(tid => Uses(_triangles[tid].Value, vid)));

        public bool IsBoundaryVertex(int vid) => Edges().Any(e => e.d == -1 && (e.a == vid || e.b == vid));

        /// <summary>Removes the vertex with the triangles that use it.</summary>
        public void RemoveVertex(int vid, bool bRemoveAllTriangles = true, bool bPreserveManifold = false)
        {
            for (int tid = 0; tid < _triangles.Count; tid++)
                if (_triangles[tid].HasValue && Uses(_triangles[tid].Value, vid))
                    _triangles[tid] = null;
            _vertices[vid] = null;
        }

        public bool IsTriangle(int tID) => tID >= 0 && tID < _triangles.Count && _triangles[tID].HasValue;

        public bool IsVertex(int vID) => vID >= 0 && vID < _vertices.Count && _vertices[vID].HasValue;

        public void SetVertex(int vID, Vector3d vNewPos) => _vertices[vID] = vNewPos;

        public Vector3d GetTriCentroid(int tID)
        {
            Index3i t = _triangles[tID].Value;
            return (GetVertex(t.a) + GetVertex(t.b) + GetVertex(t.c)) / 3.0;
        }

        public AxisAlignedBox3d GetBounds()
        {
            AxisAlignedBox3d box = AxisAlignedBox3d.Empty;
            foreach (Vector3d v in Vertices())
                box.Contain(v);
            return box;
        }

        public AxisAlignedBox3d GetTriBounds(int tID)
        {
            AxisAlignedBox3d box = AxisAlignedBox3d.Empty;
            foreach (int vid in _triangles[tID].Value.array)
                box.Contain(GetVertex(vid));
            return box;
        }

        public struct PokeTriangleInfo
        {
            public int orig_t;
            public int new_vid;
            public int new_t1;
            public int new_t2;
        }

        /// <summary>Adds a vertex at the barycentric coordinates inside the triangle and fans the triangle into three around it.</summary>
        public MeshResult PokeTriangle(int tid, Vector3d baryCoordinates, out PokeTriangleInfo result)
        {
            result = default(PokeTriangleInfo);
            if (!IsTriangle(tid))
                return MeshResult.Failed_NotATriangle;
            Index3i t = _triangles[tid].Value;
            Vector3d pos = baryCoordinates.x * GetVertex(t.a) + baryCoordinates.y * GetVertex(t.b) + baryCoordinates.z * GetVertex(t.c);
            int v = AppendVertex(pos);
            _triangles[tid] = new Index3i(t.a, t.b, v);
            result = new PokeTriangleInfo { orig_t = tid, new_vid = v, new_t1 = AppendTriangle(t.b, t.c, v), new_t2 = AppendTriangle(t.c, t.a, v) };
            return MeshResult.Ok;
        }

        /// <summary>Stand-in only: puts a new vertex at the position on edge a-b and splits each triangle of that edge in two (orientation kept).</summary>
        internal int SplitEdge(int a, int b, Vector3d position)
        {
            int v = AppendVertex(position);
            foreach (int tid in TriangleIndices().ToList())
            {
                Index3i t = _triangles[tid].Value;
                for (int j = 0; j < 3; j++)
                {
                    int p0 = t[j], p1 = t[(j + 1) % 3], p2 = t[(j + 2) % 3];
                    if ((p0 == a && p1 == b) || (p0 == b && p1 == a))
                    {
                        _triangles[tid] = new Index3i(p0, v, p2);
                        AppendTriangle(v, p1, p2);
                        break;
                    }
                }
            }
            return v;
        }

        public int TriangleCount => TriangleIndices().Count();

        public IEnumerable<int> TriangleIndices() => Enumerable.Range(0, _triangles.Count).Where(i => _triangles[i].HasValue);

        private static bool Uses(Index3i t, int vid) => t.a == vid || t.b == vid || t.c == vid;

        public IEnumerable<Index3i> Triangles() => TriangleIndices().Select(tid => _triangles[tid].Value);

        public IEnumerable<int> VertexIndices() => Enumerable.Range(0, _vertices.Count).Where(i => _vertices[i].HasValue);

        public IEnumerable<Vector3d> Vertices() => VertexIndices().Select(GetVertex);
    }
}
