// HelixToolkit.Wpf.SharpDX stand-in: a camera: where it stands and where it looks.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Camera
    {
        public Vector3D LookDirection { get; set; } = new Vector3D(0, 0, -1);

        public Point3D Position { get; set; }

        public Vector3D UpDirection { get; set; } = new Vector3D(0, 1, 0);
    }
}
