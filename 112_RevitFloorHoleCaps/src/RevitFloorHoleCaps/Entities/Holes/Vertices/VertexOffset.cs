/*
 * Immutable pair of a hole cap slab-shape vertex and its signed vertical offset: positive from an
 * upward hit, negative from a downward hit, or an average of neighbours.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Vertices
{
    public class VertexOffset
    {
        private readonly SlabShapeVertex vertex;
        private readonly double offset;

        public VertexOffset(SlabShapeVertex vertex, double offset)
        {
            this.vertex = vertex;
            this.offset = offset;
        }

        public SlabShapeVertex Vertex => vertex;

        public double Offset => offset;
    }
}
