// Stand-in for the host (Revit API): a stream that writes IndexPoint primitives into a mapped index buffer.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexStreamPoint : IndexStream<IndexPoint>
    {
        internal IndexStreamPoint(IndexBuffer buffer) : base(buffer) { }

        public void AddPoint(IndexPoint primitive) => Add(primitive);

        public void AddPoints(IList<IndexPoint> primitives) => AddRange(primitives);
    }
}
