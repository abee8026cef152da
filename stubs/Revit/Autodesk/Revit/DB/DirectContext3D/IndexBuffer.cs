// Stand-in for the host (Revit API): an index buffer: it holds the primitives written while it is mapped.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexBuffer : IDisposable
    {
        private readonly List<IndexPrimitive> _primitives = new List<IndexPrimitive>();

        public IndexBuffer(int sizeInShortInts)
        {
            SizeInShortInts = sizeInShortInts;
        }

        public void Dispose() { }

        public IndexStreamLine GetIndexStreamLine() => new IndexStreamLine(this);

        public IndexStreamPoint GetIndexStreamPoint() => new IndexStreamPoint(this);

        public IndexStreamTriangle GetIndexStreamTriangle() => new IndexStreamTriangle(this);

        /// <summary>Stand-in only: whether the buffer is mapped for writing.</summary>
        public bool IsMapped { get; private set; }

        public bool IsValid() => true;

        public void Map(int sizeInShortInts)
        {
            if (sizeInShortInts > SizeInShortInts)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The mapped size is larger than the buffer.");
            IsMapped = true;
            _primitives.Clear();
        }

        /// <summary>Stand-in only: the primitives written into the buffer.</summary>
        public IList<IndexPrimitive> Primitives => _primitives;

        public int SizeInShortInts { get; }

        public void Unmap() => IsMapped = false;

        internal void Write(IndexPrimitive primitive)
        {
            if (!IsMapped)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The buffer is not mapped.");
            _primitives.Add(primitive);
        }
    }
}
