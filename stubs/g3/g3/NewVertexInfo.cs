// Stand-in for geometry3Sharp (g3): what a new vertex of a mesh is made of.
namespace g3
{
    public struct NewVertexInfo
    {
        public Vector3f n;
        public Vector3d v;
    }
}
