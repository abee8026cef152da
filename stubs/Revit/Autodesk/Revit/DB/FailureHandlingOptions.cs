// Stand-in for the host (Revit API): how a transaction handles its failures.
namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        private bool _clearAfterRollback;
        private bool _forcedModalHandling = true;
        private IFailuresPreprocessor _preprocessor;
        public bool GetClearAfterRollback() => _clearAfterRollback;
        public IFailuresPreprocessor GetFailuresPreprocessor() => _preprocessor;
        public bool GetForcedModalHandling() => _forcedModalHandling;
        public FailureHandlingOptions SetClearAfterRollback(bool value)
        {
            _clearAfterRollback = value;
            return this;
        }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            _preprocessor = preprocessor;
            return this;
        }
        public FailureHandlingOptions SetForcedModalHandling(bool value)
        {
            _forcedModalHandling = value;
            return this;
        }
    }
}
