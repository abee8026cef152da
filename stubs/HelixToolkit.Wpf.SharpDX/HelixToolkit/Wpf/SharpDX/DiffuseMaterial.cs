// HelixToolkit.Wpf.SharpDX stand-in: a plain coloured material.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class DiffuseMaterial : Material
    {
        public Color4 DiffuseColor { get; set; } = new Color4(1, 1, 1, 1);
    }
}
