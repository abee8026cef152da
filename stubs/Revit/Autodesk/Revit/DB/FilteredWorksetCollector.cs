// Stand-in for the host (Revit API): the worksets of a document: the ids its elements stand on.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredWorksetCollector
    {
        private readonly Document _document;

        public FilteredWorksetCollector(Document document)
        {
            _document = document;
        }

        public ICollection<WorksetId> ToWorksetIds() =>
            _document.Elements.Select(e => e.WorksetId).Where(id => !id.Equals(WorksetId.InvalidWorksetId)).Distinct().ToList();
    }
}
