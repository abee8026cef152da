/*
 * A value type for a Voronoi cell: its polygon points and an index, which the constructor takes as
 * a triangle index. The array is stored by reference, so changes to it show through the cell.
 */
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Models
{
    public struct VoronoiCell : IVoronoiCell
    {
        public VoronoiCell(int triangleIndex, IPoint[] points)
        {
            Points = points;
            Index = triangleIndex;
        }

        public IPoint[] Points { get; set; }
        public int Index { get; set; }

    }
}
