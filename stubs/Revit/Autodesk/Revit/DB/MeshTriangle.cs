// Stand-in for the host (Revit API): one triangle of a mesh.
namespace Autodesk.Revit.DB
{
    public class MeshTriangle
    {
        private readonly int[] _indices;
        private readonly Mesh _mesh;

        internal MeshTriangle(Mesh mesh, int[] indices)
        {
            _mesh = mesh;
            _indices = indices;
        }

        public uint get_Index(int index) => (uint)_indices[index];

        public XYZ get_Vertex(int index) => _mesh.Vertices[_indices[index]];
    }
}
