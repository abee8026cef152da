/*
 * A value type implementing IPoint, with X, Y and an optional Z that defaults to 0 for planar
 * points. ToString separates the coordinates with spaces, so new PointD(1, 2) gives "1 2 0".
 */
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Models
{
    public struct PointD : IPoint
    {
        public PointD(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public override string ToString()
        {
            return $"{X} {Y} {Z}";
        }
    }
}
