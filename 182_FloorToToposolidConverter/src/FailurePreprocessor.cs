using Autodesk.Revit.DB;

/// <summary>
/// Deletes warnings silently; on the first non-warning it resolves that failure and asks to proceed
/// with commit.
/// </summary>
internal sealed class FailurePreprocessor : IFailuresPreprocessor
{
    public FailurePreprocessor() { }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        var failureMessages = failuresAccessor.GetFailureMessages();

        //getting warnings!
        foreach (FailureMessageAccessor failureMessageAccessor in failureMessages)
        {
            // Severity is read from the accessor as a whole, not from the individual message, so
            // every message in one pass takes the same branch.
            if (failuresAccessor.GetSeverity().Equals(FailureSeverity.Warning))
            {
                failuresAccessor.DeleteWarning(failureMessageAccessor);
            }
            else
            {
                failuresAccessor.ResolveFailure(failureMessageAccessor);
                // Returning here leaves any later messages in the list unprocessed.
                return FailureProcessingResult.ProceedWithCommit;
            }
        }

        return FailureProcessingResult.Continue;
    }
}
