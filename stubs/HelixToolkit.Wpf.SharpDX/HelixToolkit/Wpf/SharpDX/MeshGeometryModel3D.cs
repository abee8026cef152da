// HelixToolkit.Wpf.SharpDX stand-in: a mesh element.
namespace HelixToolkit.Wpf.SharpDX
{
    public class MeshGeometryModel3D : MaterialGeometryModel3D
    {
    }
}
