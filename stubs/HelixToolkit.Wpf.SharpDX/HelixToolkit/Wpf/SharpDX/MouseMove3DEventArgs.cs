// HelixToolkit.Wpf.SharpDX stand-in: the mouse move event in a viewport.
using System.Windows;

namespace HelixToolkit.Wpf.SharpDX
{
    public class MouseMove3DEventArgs : Mouse3DEventArgs
    {
        public MouseMove3DEventArgs(HitTestResult hitTestResult, Point position, Viewport3DX viewport) : base(hitTestResult, position, viewport)
        {
        }
    }
}
