// HelixToolkit.Wpf.SharpDX stand-in: builds lines (the twelve edges of a box).
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class LineBuilder
    {
        public static LineGeometry3D GenerateBoundingBox(BoundingBox box)
        {
            var corners = box.GetCorners();
            int[] edges = { 0, 1, 1, 2, 2, 3, 3, 0, 4, 5, 5, 6, 6, 7, 7, 4, 0, 4, 1, 5, 2, 6, 3, 7 };
            return new LineGeometry3D { Positions = new Vector3Collection(corners), Indices = new IntCollection(edges) };
        }
    }
}
