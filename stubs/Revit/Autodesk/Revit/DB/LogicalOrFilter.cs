// Stand-in for the host (Revit API): passes the elements that pass any one of its filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2)
        {
            _filters = new List<ElementFilter> { filter1, filter2 };
        }

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            _filters = filters.ToList();
        }

        protected override bool Passes(Element element) => _filters.Any(f => f.PassesFilter(element));
    }
}
