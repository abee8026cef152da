// HelixToolkit.Wpf.SharpDX stand-in: a material of a mesh.
namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Material
    {
    }
}
