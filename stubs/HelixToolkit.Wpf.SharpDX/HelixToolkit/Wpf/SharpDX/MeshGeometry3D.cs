// HelixToolkit.Wpf.SharpDX stand-in: a triangle mesh (three indices a triangle).
namespace HelixToolkit.Wpf.SharpDX
{
    public class MeshGeometry3D : Geometry3D
    {
        public Vector3Collection Normals { get; set; } = new Vector3Collection();
    }
}
