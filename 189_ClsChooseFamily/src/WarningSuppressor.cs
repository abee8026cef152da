using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Deletes every warning and continues, so a transaction using this commits
/// without warning dialogs.
/// </summary>
internal sealed class WarningSuppressor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
        foreach (FailureMessageAccessor failure in failures)
        {
            if (failure.GetSeverity() == FailureSeverity.Warning)
                failuresAccessor.DeleteWarning(failure);
        }
        return FailureProcessingResult.Continue;
    }
}
