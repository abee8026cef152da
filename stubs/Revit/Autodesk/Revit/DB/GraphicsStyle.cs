// Stand-in for the host (Revit API): the graphics style of a category, held as an element.
namespace Autodesk.Revit.DB
{
    public class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; set; }

        public GraphicsStyleType GraphicsStyleType { get; set; }
    }
}
