using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    /// <summary>
    /// Matches the shape vertices found around a point: those within the 0.006 search size, nearest
    /// first.
    /// </summary>
    public class TopoVertexQuery
    {
        public XYZ Point;

        public double DistanceToPoint(SlabShapeVertex vertex) => vertex.Position.DistanceTo(Point);

        public bool IsNearPoint(SlabShapeVertex vertex) => DistanceToPoint(vertex) < 0.006;
    }
}
