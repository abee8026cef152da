// Stand-in for the host (Revit API): a stream that writes vertices of one kind into a mapped vertex buffer.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexStream<T> where T : Vertex
    {
        private readonly VertexBuffer _buffer;

        internal VertexStream(VertexBuffer buffer)
        {
            _buffer = buffer;
        }

        public void AddVertex(T vertex) => _buffer.Write(vertex);

        public void AddVertices(IList<T> vertices)
        {
            foreach (T vertex in vertices)
                AddVertex(vertex);
        }
    }
}
