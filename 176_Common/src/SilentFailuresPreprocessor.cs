/*
 * Returns Continue for every failure batch without inspecting, deleting or resolving any failure.
 */
using Autodesk.Revit.DB;

sealed class SilentFailuresPreprocessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        FailureProcessingResult result = FailureProcessingResult.Continue;
        return result;
    }
}
