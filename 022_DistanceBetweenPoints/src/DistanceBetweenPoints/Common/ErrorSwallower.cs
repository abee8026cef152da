/*
 * Failure preprocessor that deletes warnings silently and resolves the first error it meets.
 */
using Autodesk.Revit.DB;

namespace DistanceBetweenPoints.Common;

public class ErrorSwallower : IFailuresPreprocessor
{
	public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
	{
		foreach (FailureMessageAccessor failureMessage in failuresAccessor.GetFailureMessages())
		{
			// Severity is read from each message.
			if (failureMessage.GetSeverity() == FailureSeverity.Warning)
			{
				failuresAccessor.DeleteWarning(failureMessage);
				continue;
			}
			// The first non-warning is resolved and commit proceeds at once, so later messages are
			// not visited. If there are only warnings, or no messages at all, the result is
			// Continue.
			failuresAccessor.ResolveFailure(failureMessage);
			return FailureProcessingResult.ProceedWithCommit;
		}
		return FailureProcessingResult.Continue;
	}
}
