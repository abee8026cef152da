// HelixToolkit.Wpf.SharpDX stand-in: an orthographic camera: Width is the width of the view in model units.
namespace HelixToolkit.Wpf.SharpDX
{
    public class OrthographicCamera : ProjectionCamera
    {
        public double Width { get; set; } = 10;
    }
}
