// Stand-in for CGALDotNetGeometry (not served by NuGet): a triangle in the plane.
using CGALDotNetGeometry.Numerics;

namespace CGALDotNetGeometry.Shapes
{
    public struct Triangle2d
    {
        public Point2d A;
        public Point2d B;
        public Point2d C;

        public Triangle2d(Point2d a, Point2d b, Point2d c)
        {
            A = a;
            B = b;
            C = c;
        }

        /// <summary>A (0), B (1) or C (2).</summary>
        public Point2d this[int i] => i == 0 ? A : i == 1 ? B : C;
    }
}
