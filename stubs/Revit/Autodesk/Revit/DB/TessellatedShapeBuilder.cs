// Stand-in for the host (Revit API): builds geometry from tessellated faces; each connected face set becomes a solid of its valid faces.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TessellatedShapeBuilder
    {
        private readonly List<List<TessellatedFace>> _faceSets = new List<List<TessellatedFace>>();
        private TessellatedShapeBuilderResult _result;

        public void AddFace(TessellatedFace face) => _faceSets.Last().Add(face);

        public void Build()
        {
            var objects = _faceSets.Where(s => s.Any(f => f.IsValidObject))
                .Select(s => (GeometryObject)new Solid(s.Where(f => f.IsValidObject).Select(f => new PlanarFace(f.GetBoundaryLoops()))))
                .ToList();
            _result = new TessellatedShapeBuilderResult(objects, _faceSets.Any(s => s.Any(f => !f.IsValidObject)));
        }

        public void CloseConnectedFaceSet() { }

        /// <summary>Whether the face has at least one loop and each of its loops at least three corners.</summary>
        public bool DoesFaceHaveEnoughLoopsAndVertices(TessellatedFace face) => face.GetBoundaryLoops().Count > 0 && face.GetBoundaryLoops().All(l => l.Count >= 3);

        public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;

        public TessellatedShapeBuilderResult GetBuildResult() => _result;

        public void OpenConnectedFaceSet(bool isSolid) => _faceSets.Add(new List<TessellatedFace>());

        public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.AnyGeometry;
    }
}
