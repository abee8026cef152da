// Stand-in for the host (Revit API): a stream that writes primitives of one kind into a mapped index buffer.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexStream<T> where T : IndexPrimitive
    {
        private readonly IndexBuffer _buffer;

        internal IndexStream(IndexBuffer buffer)
        {
            _buffer = buffer;
        }

        protected void Add(T primitive) => _buffer.Write(primitive);

        protected void AddRange(IList<T> primitives)
        {
            foreach (T primitive in primitives)
                Add(primitive);
        }
    }
}
