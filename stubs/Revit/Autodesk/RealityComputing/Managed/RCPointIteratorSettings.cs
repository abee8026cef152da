// Stand-in for the host (ReCap point-cloud reader): how points are read: how densely, and whether only the visible ones.
namespace Autodesk.RealityComputing.Managed
{
    public class RCPointIteratorSettings
    {
        public double Density { get; set; }

        public bool IsVisiblePointsOnly { get; set; }
    }
}
