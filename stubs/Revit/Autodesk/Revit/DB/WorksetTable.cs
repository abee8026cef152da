// Stand-in for the host (Revit API): the worksets of a workshared document and the active one (the first user workset).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class WorksetTable
    {
        private readonly Document _document;

        internal WorksetTable(Document document)
        {
            _document = document;
        }

        public WorksetId GetActiveWorksetId() =>
            _document.Worksets.FirstOrDefault(w => w.Kind == WorksetKind.UserWorkset)?.Id ?? WorksetId.InvalidWorksetId;

        public Workset GetWorkset(WorksetId id) => _document.Worksets.FirstOrDefault(w => w.Id.Equals(id));
    }
}
