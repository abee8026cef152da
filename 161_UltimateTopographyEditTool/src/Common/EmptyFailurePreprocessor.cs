/*
 * Failure preprocessor that returns Continue without inspecting or changing any failure.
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
