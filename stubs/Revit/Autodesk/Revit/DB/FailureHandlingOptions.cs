// Stand-in for the host (Revit API): how a transaction handles the failures posted in it.

namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        private bool _clearAfterRollback;

        public bool ForcedModalHandling { get; private set; } = true;

        public bool GetClearAfterRollback() => _clearAfterRollback;

        public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;

        public bool GetForcedModalHandling() => ForcedModalHandling;

        public IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetClearAfterRollback(bool value)
        {
            _clearAfterRollback = value;
            return this;
        }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

        public FailureHandlingOptions SetForcedModalHandling(bool value)
        {
            ForcedModalHandling = value;
            return this;
        }
    }
}
