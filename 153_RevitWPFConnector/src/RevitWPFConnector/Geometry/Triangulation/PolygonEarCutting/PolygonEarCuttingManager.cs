using System.Collections.Generic;
using System.Linq;
using SharpDX;

namespace RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting
{
    /// <summary>
    /// Triangulates a simple polygon, seen in plan (X and Y), by cutting ears: each triangle is three indices into the
    /// points given, in their counter-clockwise order.
    /// </summary>
    public class PolygonEarCuttingManager
    {
        private readonly List<Vector3> _points;

        public PolygonEarCuttingManager(IEnumerable<Vector3> points)
        {
            _points = points.ToList();
        }

        public PolygonDirection Direction
        {
            get
            {
                var area = SignedArea(Enumerable.Range(0, _points.Count).ToList());
                return area > 0 ? PolygonDirection.Count_Clockwise : area < 0 ? PolygonDirection.Clockwise : PolygonDirection.Unknown;
            }
        }

        public List<int[]> Triangulate()
        {
            var triangles = new List<int[]>();
            if (_points.Count < 3 || Direction == PolygonDirection.Unknown) return triangles;

            var ring = Enumerable.Range(0, _points.Count).ToList();
            if (Direction == PolygonDirection.Clockwise) ring.Reverse();

            // Each pass cuts one ear; a ring with no ear left (a self-crossing outline) ends the cutting.
            while (ring.Count > 3)
            {
                var earFound = false;
                for (var i = 0; i < ring.Count; i++)
                {
                    var previous = ring[(i + ring.Count - 1) % ring.Count];
                    var current = ring[i];
                    var next = ring[(i + 1) % ring.Count];
                    if (GetVertexType(previous, current, next) != VertexType.ConvexPoint) continue;
                    if (ring.Any(p => p != previous && p != current && p != next && IsInside(_points[p], previous, current, next))) continue;
                    triangles.Add(new[] { previous, current, next });
                    ring.RemoveAt(i);
                    earFound = true;
                    break;
                }

                if (!earFound) return triangles;
            }

            triangles.Add(new[] { ring[0], ring[1], ring[2] });
            return triangles;
        }

        private static float Cross(Vector3 a, Vector3 b, Vector3 c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private VertexType GetVertexType(int previous, int current, int next)
        {
            var cross = Cross(_points[previous], _points[current], _points[next]);
            return cross > 0 ? VertexType.ConvexPoint : cross < 0 ? VertexType.ConcavePoint : VertexType.ErrorPoint;
        }

        private bool IsInside(Vector3 point, int a, int b, int c)
        {
            return Cross(_points[a], _points[b], point) >= 0 && Cross(_points[b], _points[c], point) >= 0 && Cross(_points[c], _points[a], point) >= 0;
        }

        private float SignedArea(List<int> ring)
        {
            var area = 0f;
            for (var i = 0; i < ring.Count; i++)
            {
                var a = _points[ring[i]];
                var b = _points[ring[(i + 1) % ring.Count]];
                area += a.X * b.Y - b.X * a.Y;
            }

            return area / 2;
        }
    }
}
