// Stand-in for the host (Revit API): how a transaction handles its failures.
namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        private bool _forcedModalHandling = true;
        public bool GetForcedModalHandling() => _forcedModalHandling;
        public FailureHandlingOptions SetForcedModalHandling(bool value)
        {
            _forcedModalHandling = value;
            return this;
        }
    }
}
