/*
 * Stores a Voronoi cell as an index paired with an array of its 2D points.
 */
using System;
using g3;

namespace DisperseElementsNew.Common.Geometry
{
    public struct VoronoiCell : IVoronoiCell
    {
        public VoronoiCell(int triangleIndex, Vector2d[] points)
        {
            Points = points;
            Index = triangleIndex;
        }

        public Vector2d[] Points { get; set; }
        public int Index { get; set; }
    }
}
