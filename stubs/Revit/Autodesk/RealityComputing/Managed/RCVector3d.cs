// Stand-in for the host (ReCap point-cloud reader): a point or vector in scan coordinates.
namespace Autodesk.RealityComputing.Managed
{
    public struct RCVector3d
    {
        public double x;
        public double y;
        public double z;
    }
}
