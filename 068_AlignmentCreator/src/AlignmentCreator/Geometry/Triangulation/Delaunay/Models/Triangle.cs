/*
 * A value type for one triangulation triangle: an index and its points. The points sequence is
 * stored as passed, not copied, so readers see a lazy or later-changed source.
 */
using System.Collections.Generic;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Models
{
    public struct Triangle : ITriangle
    {
        public Triangle(int t, IEnumerable<IPoint> points)
        {
            Points = points;
            Index = t;
        }

        public int Index { get; set; }
        public IEnumerable<IPoint> Points { get; set; }
    }
}
