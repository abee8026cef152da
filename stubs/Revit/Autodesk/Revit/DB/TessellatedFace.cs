// Stand-in for the host (Revit API): a flat face given by its loops, for the shape builder.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TessellatedFace
    {
        private readonly IList<IList<XYZ>> _loops;

        public TessellatedFace(IList<XYZ> outerLoop, ElementId materialId) : this(new List<IList<XYZ>> { outerLoop }, materialId) { }

        public TessellatedFace(IList<IList<XYZ>> loops, ElementId materialId)
        {
            _loops = loops.Select(l => (IList<XYZ>)l.ToList()).ToList();
            MaterialId = materialId;
        }

        /// <summary>The corners of the outer loop.</summary>
        public IList<XYZ> GetVertices() => _loops.Count == 0 ? new List<XYZ>() : _loops[0].ToList();

        public IList<IList<XYZ>> GetBoundaryLoops() => _loops.Select(l => (IList<XYZ>)l.ToList()).ToList();

        /// <summary>A face is valid when its outer loop has at least three corners that span an area.</summary>
        public bool IsValidObject => _loops.Count > 0 && _loops[0].Count >= 3 && !new PlanarFace(_loops).ComputeNormal(UV.Zero).IsZeroLength();

        public ElementId MaterialId { get; }
    }
}
