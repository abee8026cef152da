// Stand-in for the host (Revit API): passes the elements that pass every one of its filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2)
        {
            _filters = new List<ElementFilter> { filter1, filter2 };
        }

        public LogicalAndFilter(IList<ElementFilter> filters)
        {
            _filters = filters.ToList();
        }

        protected override bool Passes(Element element) => _filters.All(f => f.PassesFilter(element));
    }
}
