// Stand-in for the host (Revit API): a triangulated shell: each planar face loop is fanned into triangles.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class TriangulatedShellComponent
    {
        private readonly List<XYZ> _vertices = new List<XYZ>();
        private readonly List<TriangleInShellComponent> _triangles = new List<TriangleInShellComponent>();
        public TriangulatedShellComponent(Solid solid)
        {
            foreach (var loop in solid.Faces.Select(f => f.GetEdgesAsCurveLoops()[0]))
            {
                int start = _vertices.Count;
                _vertices.AddRange(loop.Select(c => c.GetEndPoint(0)));
                for (int i = start + 1; i + 1 < _vertices.Count; i++)
                    _triangles.Add(new TriangleInShellComponent(start, i, i + 1));
            }
        }
        public TriangleInShellComponent GetTriangle(int index) => _triangles[index];
        public IList<XYZ> GetVertices() => _vertices.ToList();
        public int TriangleCount => _triangles.Count;
    }
}
