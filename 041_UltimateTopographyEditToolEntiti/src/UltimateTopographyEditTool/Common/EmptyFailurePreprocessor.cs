/*
 * Failure preprocessor that lets every failure pass through unchanged, always returning Continue.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common;

public class EmptyFailurePreprocessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        return FailureProcessingResult.Continue;
    }
}
