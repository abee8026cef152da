// Stand-in for the host (Revit API): what failure processing sees of a transaction's failures.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
        private readonly List<FailureMessage> _messages;
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();

        private readonly Document _document;

        /// <summary>Deletes the elements from the document whose failures are being processed.</summary>
        public void DeleteElements(IList<ElementId> idsToDelete)
        {
            foreach (var id in idsToDelete)
                _document.Delete(id);
        }

        internal FailuresAccessor(List<FailureMessage> messages, Document document = null)
        {
            _messages = messages;
            _document = document;
        }

        public void DeleteAllWarnings() => _messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);

        public void DeleteWarning(FailureMessageAccessor failure) => _messages.Remove(failure.Message);

        public Document GetDocument() => _document;

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureHandlingOptions;

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.Select(m => new FailureMessageAccessor(m)).ToList();

        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) => GetFailureMessages().Where(m => m.GetSeverity() == severity).ToList();

        /// <summary>The worst severity among the failures left.</summary>
        public FailureSeverity GetSeverity() => _messages.Select(m => m.GetSeverity()).DefaultIfEmpty(FailureSeverity.None).Max();

        public void ResolveFailure(FailureMessageAccessor failure)
        {
            failure.Message.GetResolution()?.Apply();
            _messages.Remove(failure.Message);
        }

        public void ResolveFailures(IList<FailureMessageAccessor> failures)
        {
            foreach (var failure in failures.ToList())
                ResolveFailure(failure);
        }

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _failureHandlingOptions = options;
    }
}
