/*
 * A triangle given by an integer index and a sequence of vertices. Nothing here checks that the
 * sequence holds exactly three points.
 */
using System.Collections.Generic;
using ModifyTopography.Geometry.Triangulation.Delaunay.Interfaces;

namespace ModifyTopography.Geometry.Triangulation.Delaunay.Models
{
    public struct Triangle : ITriangle
    {
        public int Index { get; set; }
        public IEnumerable<IPoint> Points { get; set; }

        public Triangle(int t, IEnumerable<IPoint> points)
        {
            Points = points;
            Index = t;
        }
    }
}
