// HelixToolkit.Wpf.SharpDX stand-in: the mouse up event in a viewport.
using System.Windows;

namespace HelixToolkit.Wpf.SharpDX
{
    public class MouseUp3DEventArgs : Mouse3DEventArgs
    {
        public MouseUp3DEventArgs(HitTestResult hitTestResult, Point position, Viewport3DX viewport) : base(hitTestResult, position, viewport)
        {
        }
    }
}
