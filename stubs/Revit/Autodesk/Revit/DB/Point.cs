// Stand-in for the host (Revit API): a point as geometry.
namespace Autodesk.Revit.DB
{
    public class Point : GeometryObject
    {
        private Point(XYZ coord)
        {
            Coord = coord;
        }
        public XYZ Coord { get; }
        public static Point Create(XYZ coord) => new Point(coord);

        /// <summary>A point drawn in a graphics style.</summary>
        public static Point Create(XYZ coord, ElementId graphicsStyleId) => new Point(coord) { GraphicsStyleId = graphicsStyleId };
    }
}
