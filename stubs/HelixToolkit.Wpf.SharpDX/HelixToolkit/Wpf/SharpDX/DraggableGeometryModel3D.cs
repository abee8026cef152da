// HelixToolkit.Wpf.SharpDX stand-in: a mesh element that the mouse may drag along the axes allowed.
namespace HelixToolkit.Wpf.SharpDX
{
    public class DraggableGeometryModel3D : MeshGeometryModel3D
    {
        public bool DragX { get; set; } = true;

        public bool DragY { get; set; } = true;

        public bool DragZ { get; set; } = true;
    }
}
