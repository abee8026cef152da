// HelixToolkit.Wpf.SharpDX stand-in: what a hit test met: the element, its geometry, the point and its distance from the camera.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class HitTestResult
    {
        public double Distance { get; set; }

        public Geometry3D Geometry { get; set; }

        public object ModelHit { get; set; }

        public Vector3 PointHit { get; set; }
    }
}
