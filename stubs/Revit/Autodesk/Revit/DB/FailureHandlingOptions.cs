// Stand-in for the host (Revit API): how a transaction handles the failures posted in it.

namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        public bool ForcedModalHandling { get; private set; } = true;

        public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;

        public IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;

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
