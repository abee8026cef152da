// Stand-in for the host (Revit API): builds geometry from tessellated faces; each connected face set becomes a solid of its valid faces (a mesh when the target is a mesh, or when a solid is asked for with a mesh to fall back to and the set is open), and a set whose edges do not all border two faces makes the outcome a sheet (a mesh made makes it a mesh).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TessellatedShapeBuilder : System.IDisposable
    {
        private readonly List<List<TessellatedFace>> _faceSets = new List<List<TessellatedFace>>();
        private TessellatedShapeBuilderResult _result;

        public void AddFace(TessellatedFace face) => _faceSets.Last().Add(face);

        public void Build()
        {
            var sets = _faceSets.Select(s => s.Where(f => f.IsValidObject).ToList()).Where(s => s.Any()).ToList();
            var objects = sets
                .Select(s => Target == TessellatedShapeBuilderTarget.Mesh || Target == TessellatedShapeBuilderTarget.Solid && Fallback == TessellatedShapeBuilderFallback.Mesh && IsOpen(s) ? (GeometryObject)ToMesh(s)
                    : new Solid(s.Select(f => new PlanarFace(f.GetBoundaryLoops()) { MaterialElementId = f.MaterialId })) { GraphicsStyleId = GraphicsStyleId })
                .ToList();
            _result = new TessellatedShapeBuilderResult(objects, _faceSets.Any(s => s.Any(f => !f.IsValidObject)), sets.Any(IsOpen));
        }

        /// <summary>A face set is open (a sheet) when some edge of its faces does not border exactly two faces.</summary>
        private static bool IsOpen(List<TessellatedFace> faces)
        {
            var edges = faces.SelectMany(f => f.GetBoundaryLoops()).SelectMany(l => l.Select((p, i) => (Key(p), Key(l[(i + 1) % l.Count]))))
                .Select(e => string.CompareOrdinal(e.Item1, e.Item2) < 0 ? (e.Item1, e.Item2) : (e.Item2, e.Item1));
            return edges.GroupBy(e => e).Any(g => g.Count() != 2);
        }

        private static string Key(XYZ p) => $"{System.Math.Round(p.X, 6)},{System.Math.Round(p.Y, 6)},{System.Math.Round(p.Z, 6)}";

        /// <summary>The faces' outer loops as a mesh: shared corners once, each loop a fan of triangles.</summary>
        private static Mesh ToMesh(List<TessellatedFace> faces)
        {
            var vertices = new List<XYZ>();
            var index = new Dictionary<string, int>();
            var triangles = new List<(int, int, int)>();
            foreach (var loop in faces.Select(f => f.GetBoundaryLoops()[0]))
            {
                var ids = loop.Select(p => index.TryGetValue(Key(p), out int id) ? id : index[Key(p)] = AddVertex(vertices, p)).ToList();
                for (int i = 1; i + 1 < ids.Count; i++)
                    triangles.Add((ids[0], ids[i], ids[i + 1]));
            }
            return new Mesh(vertices, triangles);
        }

        private static int AddVertex(List<XYZ> vertices, XYZ point)
        {
            vertices.Add(point);
            return vertices.Count - 1;
        }

        public void CloseConnectedFaceSet() { }

        /// <summary>Whether the face has at least one loop and each of its loops at least three corners.</summary>
        public void Dispose() { }

        public bool DoesFaceHaveEnoughLoopsAndVertices(TessellatedFace face) => face.GetBoundaryLoops().Count > 0 && face.GetBoundaryLoops().All(l => l.Count >= 3);

        public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;

        public TessellatedShapeBuilderResult GetBuildResult() => _result;

        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public void OpenConnectedFaceSet(bool isSolid) => _faceSets.Add(new List<TessellatedFace>());

        public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.AnyGeometry;
    }
}
