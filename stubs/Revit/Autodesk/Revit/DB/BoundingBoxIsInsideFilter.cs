// Stand-in for the host (Revit API): passes the elements whose bounding box lies inside the outline.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxIsInsideFilter : ElementFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIsInsideFilter(Outline outline)
        {
            _outline = outline;
        }

        protected override bool Passes(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && _outline.Contains(box.Min, 0) && _outline.Contains(box.Max, 0);
        }
    }
}
