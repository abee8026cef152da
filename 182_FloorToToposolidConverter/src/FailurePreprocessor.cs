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
            // Severity is read from the individual message, so warnings and errors in one pass
            // take their own branch.
            if (failureMessageAccessor.GetSeverity().Equals(FailureSeverity.Warning))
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
