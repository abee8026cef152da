// Stand-in for the host (Revit API): passes the elements whose bounding box meets the outline (widened by the tolerance).
namespace Autodesk.Revit.DB
{
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline _outline;
        private readonly double _tolerance;

        public BoundingBoxIntersectsFilter(Outline outline)
        {
            _outline = outline;
        }

        public BoundingBoxIntersectsFilter(Outline outline, double tolerance)
        {
            _outline = outline;
            _tolerance = tolerance;
        }

        protected override bool Passes(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && _outline.Intersects(new Outline(box.Min, box.Max), _tolerance);
        }
    }
}
