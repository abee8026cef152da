/*
 * A value type for one triangulation edge: an index plus start and end points, with settable
 * properties behind IEdge. Assignment copies the struct, but the IPoint references inside it are
 * shared.
 */
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Models
{
    public struct Edge : IEdge
    {
        public Edge(int e, IPoint p, IPoint q)
        {
            Index = e;
            Start = p;
            End = q;
        }

        public IPoint Start { get; set; }
        public IPoint End { get; set; }
        public int Index { get; set; }
    }
}
