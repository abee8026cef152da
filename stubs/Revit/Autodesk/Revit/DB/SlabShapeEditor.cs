// Stand-in for the host (Revit API): edits the points of a slab shape; once enabled it holds the corners of the sketch, at the top of the slab.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SlabShapeEditor : System.IDisposable
    {
        private readonly HostObject _host;
        private readonly List<SlabShapeVertex> _vertices = new List<SlabShapeVertex>();

        internal SlabShapeEditor(HostObject host)
        {
            _host = host;
        }

        public void Dispose() { }

        public SlabShapeVertex DrawPoint(XYZ location)
        {
            var vertex = new SlabShapeVertex(location);
            _vertices.Add(vertex);
            return vertex;
        }

        public void Enable()
        {
            if (IsEnabled)
                return;
            IsEnabled = true;
            var top = _host.TopElevation;
            foreach (var point in _host.ProfilePoints().Where(p => _vertices.All(v => !v.Position.IsAlmostEqualTo(new XYZ(p.X, p.Y, top), 1e-9))))
                _vertices.Add(new SlabShapeVertex(new XYZ(point.X, point.Y, top)));
        }

        public bool IsEnabled { get; private set; }

        /// <summary>The offset is taken from the level elevation plus the slab's height above its level.</summary>
        public void ModifySubElement(SlabShapeVertex vertex, double offset)
        {
            vertex.Position = new XYZ(vertex.Position.X, vertex.Position.Y, _host.BaseElevation + offset);
        }

        public SlabShapeVertexArray SlabShapeVertices => new SlabShapeVertexArray(_vertices);
    }
}
