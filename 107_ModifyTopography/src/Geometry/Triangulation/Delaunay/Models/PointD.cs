/*
 * A 3D point struct for the Delaunay code. Z defaults to 0, so planar callers pass only X and Y.
 * ToString gives comma-joined coordinates, such as 1.5,2,0.
 */
using ModifyTopography.Geometry.Triangulation.Delaunay.Interfaces;

namespace ModifyTopography.Geometry.Triangulation.Delaunay.Models
{
    public struct PointD : IPoint
    {
        public double X { get;set; }
        public double Y { get;set; }
        public double Z { get; set; }

        public PointD(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2}", X, Y, Z);
        }
    }
}
