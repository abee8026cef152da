// HelixToolkit.Wpf.SharpDX stand-in: the viewport that holds the scene's elements (Items) and its camera; it draws nothing and raises no mouse events of
// its own: the 3D mouse events are raised by whoever calls RaiseMouse3D.
using System.Windows;
using System.Windows.Controls;

namespace HelixToolkit.Wpf.SharpDX
{
    public class Viewport3DX : ItemsControl
    {
        public static readonly DependencyProperty CameraProperty =
            DependencyProperty.Register("Camera", typeof(Camera), typeof(Viewport3DX), new PropertyMetadata(null));

        public static readonly DependencyProperty EffectsManagerProperty =
            DependencyProperty.Register("EffectsManager", typeof(IEffectsManager), typeof(Viewport3DX), new PropertyMetadata(null));

        public event RoutedEventHandler CameraChanged;

        public event RoutedEventHandler MouseDown3D;

        public event RoutedEventHandler MouseMove3D;

        public event RoutedEventHandler MouseUp3D;

        public Camera Camera
        {
            get { return (Camera)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        public IEffectsManager EffectsManager
        {
            get { return (IEffectsManager)GetValue(EffectsManagerProperty); }
            set { SetValue(EffectsManagerProperty, value); }
        }

        public void RaiseCameraChanged()
        {
            CameraChanged?.Invoke(this, new RoutedEventArgs());
        }

        public void RaiseMouse3D(Mouse3DEventArgs args)
        {
            if (args is MouseDown3DEventArgs) MouseDown3D?.Invoke(this, args);
            else if (args is MouseUp3DEventArgs) MouseUp3D?.Invoke(this, args);
            else MouseMove3D?.Invoke(this, args);
        }
    }
}
