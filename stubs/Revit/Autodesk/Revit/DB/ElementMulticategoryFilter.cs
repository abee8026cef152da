// Stand-in for the host (Revit API): passes the elements of any of several categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly List<ElementId> _categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            _categoryIds = categories.Select(c => new ElementId(c)).ToList();
        }

        protected override bool Passes(Element element) => element.Category != null && _categoryIds.Contains(element.Category.Id);
    }
}
