// Stand-in for geometry3Sharp (g3): appends one mesh's vertices and triangles to another.
namespace g3
{
    public class MeshEditor
    {
        public DMesh3 Mesh;

        public MeshEditor(DMesh3 mesh)
        {
            Mesh = mesh;
        }

        public void AppendMesh(DMesh3 appendMesh)
        {
            var map = new System.Collections.Generic.Dictionary<int, int>();
            foreach (int vid in appendMesh.VertexIndices())
                map[vid] = Mesh.AppendVertex(appendMesh.GetVertex(vid));
            foreach (Index3i t in appendMesh.Triangles())
                Mesh.AppendTriangle(map[t.a], map[t.b], map[t.c]);
        }

        public static void Append(DMesh3 appendTo, DMesh3 append) => new MeshEditor(appendTo).AppendMesh(append);
    }
}
