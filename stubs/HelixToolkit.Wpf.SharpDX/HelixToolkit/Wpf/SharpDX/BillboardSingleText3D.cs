// HelixToolkit.Wpf.SharpDX stand-in: one text at a point, facing the viewer: its text, font and size are kept; its bound is its origin.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class BillboardSingleText3D : Geometry3D
    {
        public override BoundingBox Bound => new BoundingBox(TextInfo?.Origin ?? Vector3.Zero, TextInfo?.Origin ?? Vector3.Zero);

        public string FontFamily { get; set; } = "Arial";

        public double FontSize { get; set; } = 12;

        public TextInfo TextInfo { get; set; } = new TextInfo();
    }
}
