// Stand-in for geometry3Sharp (g3): simplifies a mesh by collapsing its shortest edges.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class Reducer
    {
        public Reducer(DMesh3 mesh)
        {
            Mesh = mesh;
        }

        public DMesh3 Mesh { get; }

        /// <summary>When set (as by default), an edge that touches the mesh's boundary is not collapsed, so the outline keeps its shape.</summary>
        public bool PreserveBoundaryShape = true;

        /// <summary>Collapses the shortest edge until no more than count triangles are left.</summary>
        public void ReduceToTriangleCount(int count)
        {
            while (Mesh.TriangleCount > count && CollapseShortestEdge())
            {
            }
        }

        /// <summary>Collapses the shortest edge until no more than count vertices are left (or no edge can be collapsed).</summary>
        public void ReduceToVertexCount(int count)
        {
            while (Mesh.VertexIndices().Count() > count && CollapseShortestEdge())
            {
            }
        }

        private bool CollapseShortestEdge()
        {
            var edges = Mesh.Edges();
            var boundary = new HashSet<int>(PreserveBoundaryShape ? edges.Where(e => e.d == -1).SelectMany(e => new[] { e.a, e.b }) : Enumerable.Empty<int>());
            var candidates = edges.Where(e => !boundary.Contains(e.a) && !boundary.Contains(e.b)).ToList();
            if (candidates.Count == 0)
                return false;
            var edge = candidates.OrderBy(e => (Mesh.GetVertex(e.a) - Mesh.GetVertex(e.b)).Length).First();
            Mesh.CollapseEdge(edge.a, edge.b);
            return true;
        }
    }
}
