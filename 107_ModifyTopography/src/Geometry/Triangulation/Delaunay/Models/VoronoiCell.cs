/*
 * A Voronoi cell given as an array of polygon points plus an index, which the constructor takes as
 * a triangle index.
 */
using ModifyTopography.Geometry.Triangulation.Delaunay.Interfaces;

namespace ModifyTopography.Geometry.Triangulation.Delaunay.Models
{
    public struct VoronoiCell : IVoronoiCell
    {
        public IPoint[] Points { get; set; }

        public int Index { get; set; }

        public VoronoiCell(int triangleIndex, IPoint[] points)
        {
            Points = points;
            Index = triangleIndex;
        }
    }
}
