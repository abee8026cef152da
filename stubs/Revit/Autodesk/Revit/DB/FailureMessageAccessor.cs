// Stand-in for the host (Revit API): one failure message as a preprocessor sees it.
namespace Autodesk.Revit.DB
{
    public class FailureMessageAccessor
    {
        private readonly FailureDefinitionId _id;
        private readonly FailureSeverity _severity;

        public FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity)
        {
            _id = id;
            _severity = severity;
        }

        public FailureDefinitionId GetFailureDefinitionId() => _id;

        public FailureSeverity GetSeverity() => _severity;
    }
}
