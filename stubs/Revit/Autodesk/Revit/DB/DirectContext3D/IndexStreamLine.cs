// Stand-in for the host (Revit API): a stream that writes IndexLine primitives into a mapped index buffer.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexStreamLine : IndexStream<IndexLine>
    {
        internal IndexStreamLine(IndexBuffer buffer) : base(buffer) { }

        public void AddLine(IndexLine primitive) => Add(primitive);

        public void AddLines(IList<IndexLine> primitives) => AddRange(primitives);
    }
}
