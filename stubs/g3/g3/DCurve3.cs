// Stand-in for geometry3Sharp (g3): a 3D polyline (open or closed) held as its vertex list.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class DCurve3
    {
        private List<Vector3d> vertices;

        public bool Closed { get; set; }

        public DCurve3(IEnumerable<Vector3d> vertices, bool closed, bool bTakeOwnership = false)
        {
            this.vertices = vertices.ToList();
            Closed = closed;
        }

        public DCurve3(DCurve3 copy) : this(copy.vertices, copy.Closed) { }

        public IEnumerable<Vector3d> Vertices => vertices;

        public int VertexCount => vertices.Count;

        public int SegmentCount => Closed ? vertices.Count : vertices.Count - 1;

        public Vector3d GetVertex(int i) => vertices[i];

        public void RemoveVertex(int i) => vertices.RemoveAt(i);

        public void Reverse() => vertices.Reverse();
    }
}
