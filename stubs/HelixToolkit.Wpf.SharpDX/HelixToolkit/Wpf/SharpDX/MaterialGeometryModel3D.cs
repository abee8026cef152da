// HelixToolkit.Wpf.SharpDX stand-in: a geometry element with a material and its face culling.
using global::SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class MaterialGeometryModel3D : GeometryModel3D
    {
        public CullMode CullMode { get; set; } = CullMode.None;

        public Material Material { get; set; }
    }
}
