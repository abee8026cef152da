// Stand-in for the host (Revit API): one triangle of a mesh.
namespace Autodesk.Revit.DB
{
    public class MeshTriangle
    {
        private readonly Mesh _mesh;
        private readonly uint[] _indices;

        internal MeshTriangle(Mesh mesh, uint index0, uint index1, uint index2)
        {
            _mesh = mesh;
            _indices = new[] { index0, index1, index2 };
        }

        public uint get_Index(int index) => _indices[index];

        public XYZ get_Vertex(int index) => _mesh.Vertices[(int)_indices[index]];
    }
}
