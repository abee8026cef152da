// Stand-in for the host (ReCap point-cloud reader): one point read from a scan, its coordinates by index (0: x, 1: y, 2: z).
namespace Autodesk.RealityComputing.Managed
{
    public struct RCPoint
    {
        private readonly double _x;
        private readonly double _y;
        private readonly double _z;

        public RCPoint(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double this[int index] => index == 0 ? _x : index == 1 ? _y : _z;
    }
}
