// HelixToolkit.Wpf.SharpDX stand-in: the centre of a box (a property of the box in the library's own math).
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class BoundingBoxExtensions
    {
        extension(BoundingBox box)
        {
            public Vector3 Center => (box.Minimum + box.Maximum) / 2;
        }
    }
}
