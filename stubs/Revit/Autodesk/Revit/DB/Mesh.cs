// Stand-in for the host (Revit API): a triangle mesh: vertices and triangles by vertex index.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        private readonly List<MeshTriangle> _triangles;

        public Mesh(IList<XYZ> vertices, IEnumerable<(int, int, int)> triangles)
        {
            Vertices = vertices.ToList();
            _triangles = triangles.Select(t => new MeshTriangle(this, (uint)t.Item1, (uint)t.Item2, (uint)t.Item3)).ToList();
        }

        /// <summary>Stand-in only: a mesh of the given vertices and triangles (three vertex indices each).</summary>
        public Mesh(IList<XYZ> vertices, IList<int[]> triangles) : this(vertices, triangles.Select(t => (t[0], t[1], t[2]))) { }

        /// <summary>The normal at a vertex: the mean of the normals of the triangles that use it.</summary>
        public XYZ GetNormal(int index)
        {
            var sum = _triangles.Where(t => Enumerable.Range(0, 3).Any(i => t.get_Index(i) == index))
                .Select(t => (t.get_Vertex(1) - t.get_Vertex(0)).CrossProduct(t.get_Vertex(2) - t.get_Vertex(0)).Normalize())
                .Aggregate(XYZ.Zero, (a, n) => a + n);
            return sum.IsZeroLength() ? sum : sum.Normalize();
        }

        public int NumTriangles => _triangles.Count;

        public IList<XYZ> Vertices { get; }

        public Mesh get_Transformed(Transform transform) =>
            new Mesh(Vertices.Select(transform.OfPoint).ToList(), _triangles.Select(t => ((int)t.get_Index(0), (int)t.get_Index(1), (int)t.get_Index(2))));

        public MeshTriangle get_Triangle(int index) => _triangles[index];
    }
}
