// HelixToolkit.Wpf.SharpDX stand-in: builds a triangle mesh (the boxes that the parts ask for: 8 corners, 12 triangles).
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class MeshBuilder
    {
        private readonly Vector3Collection _positions = new Vector3Collection();

        private readonly IntCollection _indices = new IntCollection();

        public void AddBox(Vector3 center, double xlength, double ylength, double zlength)
        {
            var half = new Vector3((float)xlength / 2, (float)ylength / 2, (float)zlength / 2);
            var start = _positions.Count;
            foreach (var corner in new BoundingBox(center - half, center + half).GetCorners()) _positions.Add(corner);
            // GetCorners: 0-3 the near face (z max), 4-7 the far face (z min), each counter-clockwise from the top left.
            int[] faces = { 0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 0, 4, 5, 0, 5, 1, 1, 5, 6, 1, 6, 2, 2, 6, 7, 2, 7, 3, 3, 7, 4, 3, 4, 0 };
            foreach (var index in faces) _indices.Add(start + index);
        }

        public MeshGeometry3D ToMeshGeometry3D()
        {
            return new MeshGeometry3D { Positions = new Vector3Collection(_positions), Indices = new IntCollection(_indices) };
        }
    }
}
