// HelixToolkit.Wpf.SharpDX stand-in: a line element: its colour, thickness and depth bias.
using System.Windows.Media;

namespace HelixToolkit.Wpf.SharpDX
{
    public class LineGeometryModel3D : GeometryModel3D
    {
        public Color Color { get; set; } = Colors.Black;

        public int DepthBias { get; set; }

        public double Thickness { get; set; } = 1;
    }
}
