/*
 * Failure preprocessor that returns Continue for every failure without deleting or resolving any
 * of them.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.TestCommandsNS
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
