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

        public string GetDescriptionText() => FailureDefinition.Find(Message.FailureDefinitionId)?.Description ?? string.Empty;

        public FailureDefinitionId GetFailureDefinitionId() => Message.FailureDefinitionId;

        public ICollection<ElementId> GetFailingElementIds() => Message.GetFailingElements();

        public FailureSeverity GetSeverity() => Message.GetSeverity();

        public bool HasResolutionOfType(FailureResolutionType type) => Message.HasResolutionOfType(type);

        internal FailureMessage Message { get; }

        public void SetCurrentResolutionType(FailureResolutionType type) => Message.CurrentResolutionType = type;
    }
}
