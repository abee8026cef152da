// Stand-in for the host (Revit API): passes the elements that a view owns (view-specific elements drawn in it).
namespace Autodesk.Revit.DB
{
    public class ElementOwnerViewFilter : ElementFilter
    {
        private readonly ElementId _viewId;

        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }

        public ElementOwnerViewFilter(ElementId viewId, bool inverted)
        {
            _viewId = viewId;
            Inverted = inverted;
        }

        protected override bool Passes(Element element) => element.OwnerViewId == _viewId;
    }
}
