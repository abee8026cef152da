// Stand-in for the host (Revit API): what failure processing sees of a transaction's failures.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;
        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            _messages = messages.ToList();
        }
        public void DeleteAllWarnings() => _messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);
        public void DeleteWarning(FailureMessageAccessor message) => _messages.Remove(message);
        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public void ResolveFailure(FailureMessageAccessor message) => _messages.Remove(message);
    }
}
