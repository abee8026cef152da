using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Deletes every failure message as a warning and continues, so a transaction using this commits
/// without warning dialogs.
/// </summary>
internal sealed class WarningSuppressor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
        foreach (FailureMessageAccessor failure in failures)
        {
            failuresAccessor.DeleteWarning(failure);
        }
        return FailureProcessingResult.Continue;
    }
}
