// Stand-in for the host (Revit API): edits the shape of a slab (floor, roof, toposolid): its corners, added points and split lines, with their heights.
using System;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class SlabShapeEditor : IDisposable
    {
        private readonly Func<IEnumerable<XYZ>> _corners;
        private SlabShapeCreaseArray _creases = new SlabShapeCreaseArray();
        private SlabShapeVertexArray _vertices;

        internal SlabShapeEditor(Func<IEnumerable<XYZ>> corners)
        {
            _corners = corners;
        }

        public void AddPoints(IList<XYZ> points)
        {
            foreach (XYZ point in points)
                DrawPoint(point);
        }

        private SlabShapeVertexArray Corners()
        {
            var vertices = new SlabShapeVertexArray();
            vertices.AddRange(_corners().Select(p => new SlabShapeVertex(p, SlabShapeVertexType.Corner)));
            return vertices;
        }

        public void Dispose()
        {
        }

        /// <summary>Adds a point at the given position (a point already there is returned as it is).</summary>
        public SlabShapeVertex DrawPoint(XYZ location)
        {
            var vertices = SlabShapeVertices;
            SlabShapeVertex vertex = vertices.FirstOrDefault(v => v.Position.IsAlmostEqualTo(location, 1e-6));
            if (vertex != null)
                return vertex;
            vertex = new SlabShapeVertex(location, SlabShapeVertexType.Interior);
            vertices.Add(vertex);
            return vertex;
        }

        public SlabShapeCreaseArray DrawSplitLine(SlabShapeVertex startVertex, SlabShapeVertex endVertex)
        {
            if (startVertex.Position.IsAlmostEqualTo(endVertex.Position, 1e-6))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The vertices are at one place.");
            var crease = new SlabShapeCrease(startVertex, endVertex, SlabShapeCreaseType.UserDrawn);
            _creases.Add(crease);
            return new SlabShapeCreaseArray { crease };
        }

        public void Enable()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; private set; }

        public void ModifySubElement(SlabShapeVertex vertex, double offset)
        {
            IsEnabled = true;
            vertex.Position = new XYZ(vertex.Position.X, vertex.Position.Y, vertex.Position.Z + offset);
        }

        public void ResetSlabShape()
        {
            _vertices = null;
            _creases = new SlabShapeCreaseArray();
            IsEnabled = false;
        }

        public SlabShapeCreaseArray SlabShapeCreases => _creases;

        public SlabShapeVertexArray SlabShapeVertices
        {
            get
            {
                if (_vertices == null)
                    _vertices = Corners();
                return _vertices;
            }
        }
    }
}
