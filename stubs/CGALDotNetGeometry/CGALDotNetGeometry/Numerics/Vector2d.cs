// Stand-in for CGALDotNetGeometry (not served by NuGet): a vector in the plane.
namespace CGALDotNetGeometry.Numerics
{
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
