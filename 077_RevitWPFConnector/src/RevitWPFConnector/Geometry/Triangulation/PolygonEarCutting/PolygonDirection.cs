/*
 * Lists polygon winding direction values, with Unknown for undetermined polygons.
 */
namespace RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting
{
    public enum PolygonDirection
    {
        Unknown,
        Clockwise,
        Count_Clockwise,
    }
}
