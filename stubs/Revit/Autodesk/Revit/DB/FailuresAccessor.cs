// Stand-in for the host (Revit API): the failures a transaction raised, as a preprocessor sees them.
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

        public void DeleteWarning(FailureMessageAccessor failure) => _messages.Remove(failure);

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
    }
}
