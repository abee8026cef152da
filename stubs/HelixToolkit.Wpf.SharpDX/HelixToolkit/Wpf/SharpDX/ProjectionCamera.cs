// HelixToolkit.Wpf.SharpDX stand-in: a camera with near and far planes.
namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class ProjectionCamera : Camera
    {
        public double FarPlaneDistance { get; set; } = 100;

        public double NearPlaneDistance { get; set; } = 0.001;
    }
}
