// Stand-in for the host (Revit API): a vertex buffer: it holds the vertices written while it is mapped.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexBuffer : IDisposable
    {
        private readonly List<Vertex> _vertices = new List<Vertex>();

        public VertexBuffer(int sizeInFloats)
        {
            SizeInFloats = sizeInFloats;
        }

        public void Dispose() { }

        public VertexStreamPosition GetVertexStreamPosition() => new VertexStreamPosition(this);

        public VertexStreamPositionColored GetVertexStreamPositionColored() => new VertexStreamPositionColored(this);

        public VertexStreamPositionNormal GetVertexStreamPositionNormal() => new VertexStreamPositionNormal(this);

        public VertexStreamPositionNormalColored GetVertexStreamPositionNormalColored() => new VertexStreamPositionNormalColored(this);

        /// <summary>Stand-in only: whether the buffer is mapped for writing.</summary>
        public bool IsMapped { get; private set; }

        public bool IsValid() => true;

        public void Map(int sizeInFloats)
        {
            if (sizeInFloats > SizeInFloats)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The mapped size is larger than the buffer.");
            IsMapped = true;
            _vertices.Clear();
        }

        public int SizeInFloats { get; }

        public void Unmap() => IsMapped = false;

        /// <summary>Stand-in only: the vertices written into the buffer.</summary>
        public IList<Vertex> Vertices => _vertices;

        internal void Write(Vertex vertex)
        {
            if (!IsMapped)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The buffer is not mapped.");
            _vertices.Add(vertex);
        }
    }
}
