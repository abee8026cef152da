// Stand-in for the host (Revit API): the format of the vertices in a buffer.
using System;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexFormat : IDisposable
    {
        public VertexFormat(VertexFormatBits vertexFormatBits)
        {
            VertexFormatBits = vertexFormatBits;
        }

        public void Dispose() { }

        public VertexFormatBits VertexFormatBits { get; }
    }
}
