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
        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) => _messages.Where(m => m.GetSeverity() == severity).ToList();
        /// <summary>The highest severity among the failures.</summary>
        public FailureSeverity GetSeverity() => _messages.Count == 0 ? FailureSeverity.None : _messages.Max(m => m.GetSeverity());
        public void ResolveFailure(FailureMessageAccessor message) => _messages.Remove(message);
        public void ResolveFailures(IList<FailureMessageAccessor> messages)
        {
            foreach (var message in messages.ToList())
                _messages.Remove(message);
        }
    }
}
