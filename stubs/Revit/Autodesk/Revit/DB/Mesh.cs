// Stand-in for the host (Revit API): a triangle mesh, vertices and index triples.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        private readonly IList<int[]> _triangles;

        /// <summary>Stand-in only: a mesh of the given vertices and triangles (three vertex indices each).</summary>
        public Mesh(IList<XYZ> vertices, IList<int[]> triangles)
        {
            Vertices = vertices.ToList();
            _triangles = triangles.ToList();
        }

        public int NumTriangles => _triangles.Count;

        internal Mesh Transformed(Transform transform) => new Mesh(Vertices.Select(transform.OfPoint).ToList(), _triangles);

        public IList<XYZ> Vertices { get; }

        public MeshTriangle get_Triangle(int index) => new MeshTriangle(this, _triangles[index]);
    }
}
