// Stand-in for the host (Revit API): the worksets of a document (those it holds, of the kind asked for) and the ids its elements stand on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private readonly Document _document;
        private WorksetKind? _kind;

        public FilteredWorksetCollector(Document document)
        {
            _document = document;
        }

        public IEnumerator<Workset> GetEnumerator() => _document.Worksets.Where(w => _kind == null || w.Kind == _kind).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public FilteredWorksetCollector OfKind(WorksetKind worksetKind)
        {
            _kind = worksetKind;
            return this;
        }

        public ICollection<WorksetId> ToWorksetIds() =>
            _document.Elements.Select(e => e.WorksetId).Where(id => !id.Equals(WorksetId.InvalidWorksetId)).Distinct().ToList();
    }
}
