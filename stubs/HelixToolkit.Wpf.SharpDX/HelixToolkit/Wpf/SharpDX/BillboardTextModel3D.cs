// HelixToolkit.Wpf.SharpDX stand-in: a billboard element (text or image that faces the viewer).
namespace HelixToolkit.Wpf.SharpDX
{
    public class BillboardTextModel3D : MaterialGeometryModel3D
    {
        public bool FixedSize { get; set; } = true;
    }
}
