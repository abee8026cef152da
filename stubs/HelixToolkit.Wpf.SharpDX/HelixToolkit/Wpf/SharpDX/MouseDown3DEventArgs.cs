// HelixToolkit.Wpf.SharpDX stand-in: the mouse down event in a viewport.
using System.Windows;

namespace HelixToolkit.Wpf.SharpDX
{
    public class MouseDown3DEventArgs : Mouse3DEventArgs
    {
        public MouseDown3DEventArgs(HitTestResult hitTestResult, Point position, Viewport3DX viewport) : base(hitTestResult, position, viewport)
        {
        }
    }
}
