// Stand-in for the host (Revit API): a failure posted in a document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        private List<ElementId> _failingElements = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            FailureDefinitionId = id;
        }

        public FailureDefinitionId FailureDefinitionId { get; }

        public ICollection<ElementId> GetFailingElements() => _failingElements.ToList();

        public FailureMessage SetFailingElements(ICollection<ElementId> ids)
        {
            _failingElements = ids.ToList();
            return this;
        }
    }
}
