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
                .Select(s => (GeometryObject)new Solid(s.Where(f => f.IsValidObject).Select(f => new PlanarFace(f.GetBoundaryLoops()) { MaterialElementId = f.MaterialId })) { GraphicsStyleId = GraphicsStyleId })
                .ToList();
            _result = new TessellatedShapeBuilderResult(objects, _faceSets.Any(s => s.Any(f => !f.IsValidObject)));
        }

        public void CloseConnectedFaceSet() { }

        public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;

        public TessellatedShapeBuilderResult GetBuildResult() => _result;

        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public void OpenConnectedFaceSet(bool isSolid) => _faceSets.Add(new List<TessellatedFace>());

        public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.AnyGeometry;
    }
}
