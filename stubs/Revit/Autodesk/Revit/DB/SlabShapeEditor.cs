// Stand-in for the host (Revit API): edits the points of a slab shape; once enabled it holds the corners of the sketch, at the top of the slab, with the points and split lines drawn.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SlabShapeEditor : System.IDisposable
    {
        private readonly HostObject _host;
        private SlabShapeCreaseArray _creases = new SlabShapeCreaseArray();
        private readonly List<SlabShapeVertex> _vertices = new List<SlabShapeVertex>();

        internal SlabShapeEditor(HostObject host)
        {
            _host = host;
        }

        public void AddPoints(IList<XYZ> points)
        {
            foreach (XYZ point in points)
                DrawPoint(point);
        }

        public void Dispose() { }

        public SlabShapeVertex DrawPoint(XYZ location)
        {
            var vertex = new SlabShapeVertex(location, SlabShapeVertexType.Interior);
            _vertices.Add(vertex);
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

        /// <summary>A split line between the vertices, as the creases it makes.</summary>
        public SlabShapeCreaseArray AddSplitLine(SlabShapeVertex startVertex, SlabShapeVertex endVertex) => DrawSplitLine(startVertex, endVertex);

        /// <summary>Takes off a drawn point with the creases that end at it; the corners of the sketch stay.</summary>
        public bool DeletePoint(SlabShapeVertex vertex)
        {
            if (vertex.VertexType != SlabShapeVertexType.Interior || !_vertices.Remove(vertex))
                return false;
            var kept = new SlabShapeCreaseArray();
            foreach (var crease in _creases.Cast<SlabShapeCrease>().Where(c => !c.EndPoints.Cast<SlabShapeVertex>().Contains(vertex)))
                kept.Add(crease);
            _creases = kept;
            return true;
        }

        public void Enable()
        {
            if (IsEnabled)
                return;
            IsEnabled = true;
            var top = _host.TopElevation;
            foreach (var point in _host.ProfilePoints().Where(p => _vertices.All(v => !v.Position.IsAlmostEqualTo(new XYZ(p.X, p.Y, top), 1e-9))))
                _vertices.Add(new SlabShapeVertex(new XYZ(point.X, point.Y, top), SlabShapeVertexType.Corner));
        }

        public bool IsEnabled { get; private set; }

        public bool IsValidObject => true;

        /// <summary>The offset is taken from the level elevation plus the slab's height above its level.</summary>
        public void ModifySubElement(SlabShapeVertex vertex, double offset)
        {
            vertex.Position = new XYZ(vertex.Position.X, vertex.Position.Y, _host.BaseElevation + offset);
            vertex.HasModifiedSubElements = true;
        }

        public void ResetSlabShape()
        {
            _vertices.Clear();
            _creases = new SlabShapeCreaseArray();
            IsEnabled = false;
        }

        public SlabShapeCreaseArray SlabShapeCreases => _creases;

        public SlabShapeVertexArray SlabShapeVertices => new SlabShapeVertexArray(_vertices);
    }
}
