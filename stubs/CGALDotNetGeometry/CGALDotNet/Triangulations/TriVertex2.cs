// Stand-in for CGALDotNet (not served by NuGet): a vertex of a plane triangulation and its handle (index).
using CGALDotNetGeometry.Numerics;

namespace CGALDotNet.Triangulations
{
    public struct TriVertex2
    {
        public Point2d Point;
        public int Handle;

        public TriVertex2(Point2d point, int handle)
        {
            Point = point;
            Handle = handle;
        }

        public static explicit operator Point2d(TriVertex2 vertex) => vertex.Point;
    }
}
