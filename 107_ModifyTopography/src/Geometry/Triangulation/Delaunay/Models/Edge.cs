/*
 * A triangulation edge held as two endpoints and an integer index. Being a struct, it is copied by
 * value, though its IPoint references are shared.
 */
using ModifyTopography.Geometry.Triangulation.Delaunay.Interfaces;

namespace ModifyTopography.Geometry.Triangulation.Delaunay.Models
{
    public struct Edge : IEdge
    {
        public IPoint P { get; set; }
        public IPoint Q { get; set; }

        public int Index { get; set; }

        public Edge(int e, IPoint p, IPoint q)
        {
            Index = e;
            this.P = p;
            this.Q = q;
        }
    }
}
