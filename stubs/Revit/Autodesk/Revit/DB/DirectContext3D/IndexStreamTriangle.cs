// Stand-in for the host (Revit API): a stream that writes IndexTriangle primitives into a mapped index buffer.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexStreamTriangle : IndexStream<IndexTriangle>
    {
        internal IndexStreamTriangle(IndexBuffer buffer) : base(buffer) { }

        public void AddTriangle(IndexTriangle primitive) => Add(primitive);

        public void AddTriangles(IList<IndexTriangle> primitives) => AddRange(primitives);
    }
}
