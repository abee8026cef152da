// Stand-in for the host (Revit API): passes the elements of any of the given categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            _categoryIds = new HashSet<ElementId>(categories.Select(c => new ElementId(c)));
        }

        protected override bool Passes(Element element) => element.Category != null && _categoryIds.Contains(element.Category.Id);
    }
}
