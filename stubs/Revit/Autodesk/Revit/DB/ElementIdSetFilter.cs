// Stand-in for the host (Revit API): passes the elements whose ids are in a set.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementIdSetFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _ids;

        public ElementIdSetFilter(ICollection<ElementId> ids)
        {
            _ids = new HashSet<ElementId>(ids);
        }

        protected override bool Passes(Element element) => _ids.Contains(element.Id);
    }
}
