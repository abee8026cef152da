// Stand-in for the host (Revit API): one failure message of a transaction, as a failure handler sees it.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message)
        {
            Message = message;
        }

        public FailureDefinitionId GetFailureDefinitionId() => Message.FailureDefinitionId;

        public ICollection<ElementId> GetFailingElementIds() => Message.GetFailingElements();

        public FailureSeverity GetSeverity() => Message.GetSeverity();

        internal FailureMessage Message { get; }
    }
}
