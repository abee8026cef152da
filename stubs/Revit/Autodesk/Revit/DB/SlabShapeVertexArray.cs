// Stand-in for the host (Revit API): the points of a slab shape.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SlabShapeVertexArray : System.Collections.IEnumerable
    {
        private readonly IList<SlabShapeVertex> _vertices;

        internal SlabShapeVertexArray(IList<SlabShapeVertex> vertices)
        {
            _vertices = vertices;
        }

        public System.Collections.IEnumerator GetEnumerator() => _vertices.GetEnumerator();

        public int Size => _vertices.Count;
    }
}
