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

        /// <summary>The worksets of the kind: the ids the elements stand on are user worksets; views have none of their own.</summary>
        public IList<Workset> OfKind(WorksetKind worksetKind) =>
            worksetKind == WorksetKind.UserWorkset ? ToWorksetIds().Select(id => new Workset(id)).ToList() : new List<Workset>();

        public ICollection<WorksetId> ToWorksetIds() =>
            _document.Elements.Select(e => e.WorksetId).Where(id => !id.Equals(WorksetId.InvalidWorksetId)).Distinct().ToList();
    }
}
