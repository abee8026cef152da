/*
 * Failure preprocessor that returns Continue for every failure set, resolving or deleting none.
 */
using Autodesk.Revit.DB;

internal sealed class FailureContinuePreprocessor : IFailuresPreprocessor
{
  public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
  {
    var result = FailureProcessingResult.Continue;

    return result;
  }
}
