// Stand-in for geometry3Sharp (g3): the outcome of a mesh edit.
namespace g3
{
    public enum MeshResult
    {
        Ok = 0,
        Failed_NotATriangle = 3
    }
}
