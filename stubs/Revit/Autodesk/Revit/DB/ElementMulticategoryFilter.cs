// Stand-in for the host (Revit API): passes the elements of any of several categories (or, inverted, of none of them).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted)
        {
            _categoryIds = new HashSet<ElementId>(categories.Select(c => new ElementId(c)));
            Inverted = inverted;
        }

        protected override bool Passes(Element element) => element.Category != null && _categoryIds.Contains(element.Category.Id);
    }
}
