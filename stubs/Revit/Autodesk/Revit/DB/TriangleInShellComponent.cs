// Stand-in for the host (Revit API): one triangle of a triangulated shell.
namespace Autodesk.Revit.DB
{
    public class TriangleInShellComponent
    {
        public TriangleInShellComponent(int v0, int v1, int v2)
        {
            VertexIndex0 = v0;
            VertexIndex1 = v1;
            VertexIndex2 = v2;
        }
        public int VertexIndex0 { get; }
        public int VertexIndex1 { get; }
        public int VertexIndex2 { get; }
    }
}
