// Stand-in for geometry3Sharp (g3): simplifies a mesh by collapsing its shortest edges.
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

        /// <summary>Collapses the shortest edge until no more than count triangles are left.</summary>
        public void ReduceToTriangleCount(int count)
        {
            while (Mesh.TriangleCount > count)
            {
                var edge = Mesh.EdgeIndices().Select(Mesh.GetEdge).OrderBy(e => (Mesh.GetVertex(e.a) - Mesh.GetVertex(e.b)).Length).First();
                Mesh.CollapseEdge(edge.a, edge.b);
            }
        }
    }
}
