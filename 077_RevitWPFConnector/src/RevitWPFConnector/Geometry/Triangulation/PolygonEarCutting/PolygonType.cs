/*
 * Classifies a polygon as convex or concave, or as Unknown.
 */
namespace RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting
{
    public enum PolygonType
    {
        Unknown,
        Convex,
        Concave
    }
}
