// Stand-in for the host (Revit API): passes every element but the ones named.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ExclusionFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _ids;

        public ExclusionFilter(ICollection<ElementId> idsToExclude)
        {
            _ids = new HashSet<ElementId>(idsToExclude);
        }

        protected override bool Passes(Element element) => !_ids.Contains(element.Id);
    }
}
