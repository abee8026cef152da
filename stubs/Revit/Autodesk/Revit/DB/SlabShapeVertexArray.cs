// Stand-in for the host (Revit API): the points of a slab shape.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SlabShapeVertexArray : List<SlabShapeVertex>
    {
        public SlabShapeVertexArray() { }

        internal SlabShapeVertexArray(IEnumerable<SlabShapeVertex> vertices) : base(vertices) { }

        public int Size => Count;
    }
}
