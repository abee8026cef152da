// Stand-in for the host (Revit API): a failure to post to a document, with the elements it is about.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        private readonly FailureDefinitionId _id;
        private List<ElementId> _failingElementIds = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            _id = id;
        }

        public FailureDefinitionId GetFailureDefinitionId() => _id;

        public ICollection<ElementId> GetFailingElementIds() => _failingElementIds.ToList();

        public FailureMessage SetFailingElements(ICollection<ElementId> idsToReport)
        {
            _failingElementIds = idsToReport.ToList();
            return this;
        }
    }
}
