// HelixToolkit.Wpf.SharpDX stand-in: an element drawn from a geometry; its bounds are the geometry's.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class GeometryModel3D : Element3D
    {
        public Geometry3D Geometry { get; set; }

        public override BoundingBox Bounds => Geometry?.Bound ?? new BoundingBox();
    }
}
