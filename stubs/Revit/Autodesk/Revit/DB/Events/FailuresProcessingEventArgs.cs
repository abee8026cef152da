// Stand-in for the host (Revit API): the host's event data while failures of a transaction are processed.
namespace Autodesk.Revit.DB.Events
{
    public class FailuresProcessingEventArgs : System.EventArgs
    {
        public FailuresProcessingEventArgs(FailuresAccessor accessor)
        {
            Accessor = accessor;
        }
        private FailuresAccessor Accessor { get; }
        public FailuresAccessor GetFailuresAccessor() => Accessor;
        public FailureProcessingResult GetProcessingResult() => Result;
        private FailureProcessingResult Result { get; set; } = FailureProcessingResult.Continue;
        public void SetProcessingResult(FailureProcessingResult result) => Result = result;
    }
}
