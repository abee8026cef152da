// HelixToolkit.Wpf.SharpDX stand-in: lines (two indices a line).
namespace HelixToolkit.Wpf.SharpDX
{
    public class LineGeometry3D : Geometry3D
    {
    }
}
