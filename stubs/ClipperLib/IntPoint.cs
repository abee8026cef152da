// Stand-in for ClipperLib (the old Clipper library, not served): a polygon vertex in integer coordinates.
namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long X, long Y)
        {
            this.X = X;
            this.Y = Y;
        }
    }
}
