// Stand-in for the host (Revit API): how a transaction handles its failures.
namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;

        private IFailuresPreprocessor Preprocessor { get; set; }

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }
    }
}
