// HelixToolkit.Wpf.SharpDX stand-in: a 3D mouse event: the viewport, the screen point and what it met.
using System.Windows;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Mouse3DEventArgs : RoutedEventArgs
    {
        protected Mouse3DEventArgs(HitTestResult hitTestResult, Point position, Viewport3DX viewport)
        {
            HitTestResult = hitTestResult;
            Position = position;
            Viewport = viewport;
        }

        public HitTestResult HitTestResult { get; }

        public Point Position { get; }

        public Viewport3DX Viewport { get; }
    }
}
