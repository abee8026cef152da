// Stand-in for geometry3Sharp (g3): a closed polygon given by its vertices; containment by the even-odd rule.
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class Polygon2d
    {
        private readonly List<Vector2d> vertices;

        public Polygon2d(IEnumerable<Vector2d> vertices)
        {
            this.vertices = vertices.ToList();
        }

        public Vector2d this[int i] => vertices[i];

        /// <summary>Whether the point lies inside (a point on an edge may fall either way).</summary>
        public bool Contains(Vector2d p)
        {
            bool inside = false;
            for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
            {
                Vector2d a = vertices[i], b = vertices[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Whether every vertex of the other polygon lies inside this one.</summary>
        public bool Contains(Polygon2d other) => other.vertices.All(Contains);

        public AxisAlignedBox2d GetBounds()
        {
            AxisAlignedBox2d box = AxisAlignedBox2d.Empty;
            foreach (Vector2d v in vertices)
                box.Contain(v);
            return box;
        }

        /// <summary>Positive for counter-clockwise vertices.</summary>
        public double SignedArea
        {
            get
            {
                double sum = 0;
                for (int i = 0; i < vertices.Count; i++)
                    sum += vertices[i].Cross(vertices[(i + 1) % vertices.Count]);
                return 0.5 * sum;
            }
        }

        public double Area => Math.Abs(SignedArea);

        public void Transform(Func<Vector2d, Vector2d> transformF)
        {
            for (int i = 0; i < vertices.Count; i++)
                vertices[i] = transformF(vertices[i]);
        }

        public bool IsClockwise => SignedArea < 0;

        public void Reverse() => vertices.Reverse();

        public void RemoveVertex(int idx) => vertices.RemoveAt(idx);

        public IEnumerable<Segment2d> SegmentItr()
        {
            for (int i = 0; i < vertices.Count; i++)
                yield return new Segment2d(vertices[i], vertices[(i + 1) % vertices.Count]);
        }

        /// <summary>Merges vertices closer than clusterTol to the previous one; with bSimplifyStraightLines also drops
        /// vertices lying within lineDeviationTol of the line through their neighbours.</summary>
        public void Simplify(double clusterTol = 0.0001, double lineDeviationTol = 0.01, bool bSimplifyStraightLines = true)
        {
            for (int i = vertices.Count - 1; i > 0 && vertices.Count > 3; i--)
                if (vertices[i].Distance(vertices[i - 1]) < clusterTol)
                    vertices.RemoveAt(i);
            if (vertices.Count > 3 && vertices[0].Distance(vertices[vertices.Count - 1]) < clusterTol)
                vertices.RemoveAt(vertices.Count - 1);
            bool removed = bSimplifyStraightLines;
            while (removed && vertices.Count > 3)
            {
                removed = false;
                for (int i = 0; i < vertices.Count && vertices.Count > 3; i++)
                {
                    Vector2d prev = vertices[(i + vertices.Count - 1) % vertices.Count], next = vertices[(i + 1) % vertices.Count];
                    Vector2d dir = next - prev;
                    double len = dir.Length;
                    double deviation = len > 0 ? System.Math.Abs(dir.Cross(vertices[i] - prev)) / len : vertices[i].Distance(prev);
                    if (deviation < lineDeviationTol)
                    {
                        vertices.RemoveAt(i);
                        removed = true;
                    }
                }
            }
        }

        public int VertexCount => vertices.Count;

        public IReadOnlyList<Vector2d> Vertices => vertices;
    }
}
