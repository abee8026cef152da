// Stand-in for the host (Revit API): what the host hands the FailuresProcessing handlers.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor _accessor;

        public FailuresProcessingEventArgs(FailuresAccessor accessor)
        {
            _accessor = accessor;
        }

        public FailuresAccessor GetFailuresAccessor() => _accessor;

        public void SetProcessingResult(FailureProcessingResult result) => ProcessingResult = result;

        /// <summary>Stand-in only: what the handlers set.</summary>
        public FailureProcessingResult ProcessingResult { get; private set; }
    }
}
