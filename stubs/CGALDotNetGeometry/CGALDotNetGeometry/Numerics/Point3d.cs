// Stand-in for CGALDotNetGeometry (not served by NuGet): a point in 3D.
namespace CGALDotNetGeometry.Numerics
{
    public struct Point3d
    {
        public double x;
        public double y;
        public double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
