/*
 * Failure preprocessor that returns Continue without reading or changing the accessor, so every
 * failure passes on unchanged.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Common
{
    public class EmptyFailurePreprocessor : IFailuresPreprocessor
    {
        public EmptyFailurePreprocessor()
        {
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            return FailureProcessingResult.Continue;
        }
    }
}
