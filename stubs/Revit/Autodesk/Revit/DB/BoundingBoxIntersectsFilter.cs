// Stand-in for the host (Revit API): passes the elements whose bounding box meets the outline.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIntersectsFilter(Outline outline)
        {
            _outline = outline;
        }

        protected override bool Passes(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && _outline.Intersects(new Outline(box.Min, box.Max), 0);
        }
    }
}
