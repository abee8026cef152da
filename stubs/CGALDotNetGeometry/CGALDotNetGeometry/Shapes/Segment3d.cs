// Stand-in for CGALDotNetGeometry (not served by NuGet): a line segment in 3D from A to B.
using CGALDotNetGeometry.Numerics;

namespace CGALDotNetGeometry.Shapes
{
    public struct Segment3d
    {
        public Point3d A;
        public Point3d B;

        public Segment3d(Point3d a, Point3d b)
        {
            A = a;
            B = b;
        }
    }
}
