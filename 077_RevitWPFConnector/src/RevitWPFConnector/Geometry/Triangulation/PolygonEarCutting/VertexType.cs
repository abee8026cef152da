/*
 * Classifies a polygon vertex as convex, concave or an error point.
 */
namespace RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting
{
    public enum VertexType
    {
        ErrorPoint,
        ConvexPoint,
        ConcavePoint
    }
}
