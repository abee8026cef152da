// HelixToolkit.Wpf.SharpDX stand-in: builds lines (the twelve edges of a box, or the segments added one by one).
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class LineBuilder
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        public void AddLine(Vector3 start, Vector3 end)
        {
            positions.Add(start);
            positions.Add(end);
        }

        public static LineGeometry3D GenerateBoundingBox(BoundingBox box)
        {
            var corners = box.GetCorners();
            int[] edges = { 0, 1, 1, 2, 2, 3, 3, 0, 4, 5, 5, 6, 6, 7, 7, 4, 0, 4, 1, 5, 2, 6, 3, 7 };
            return new LineGeometry3D { Positions = new Vector3Collection(corners), Indices = new IntCollection(edges) };
        }

        /// <summary>The segments added, each its two positions; closed joins the last position to the first.</summary>
        public LineGeometry3D ToLineGeometry3D(bool closed = false)
        {
            var indices = new List<int>();
            for (int i = 0; i < positions.Count; i++) indices.Add(i);
            if (closed && positions.Count > 1)
            {
                indices.Add(positions.Count - 1);
                indices.Add(0);
            }
            return new LineGeometry3D { Positions = new Vector3Collection(positions), Indices = new IntCollection(indices) };
        }
    }
}
