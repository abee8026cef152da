// HelixToolkit.Wpf.SharpDX stand-in: one image at a point, facing the viewer: the image stream is kept; its bound is its centre.
using System.IO;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class BillboardSingleImage3D : Geometry3D
    {
        public BillboardSingleImage3D(Stream imageStream)
        {
            ImageStream = imageStream;
        }

        public float Angle { get; set; }

        public override BoundingBox Bound => new BoundingBox(Center, Center);

        public Vector3 Center { get; set; }

        public Stream ImageStream { get; }
    }
}
