/*
 * Lets a transaction commit despite a cut failure. At the first pending message with the
 * CannotCutInstanceOutGenError definition it returns ProceedWithCommit; with no such message it
 * returns Continue, leaving failures to default handling.
 */
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.Common;

class FailureProcessing : IFailuresPreprocessor
{
    public FailureProcessing()
    {
        
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor fa)
    {
        var s = fa.GetFailureMessages();
        foreach (FailureMessageAccessor failAccessor in s)
        {
            FailureSeverity severity = failAccessor.GetSeverity();
            if (failAccessor.GetFailureDefinitionId() == BuiltInFailures.CutFailures.CannotCutInstanceOutGenError)
            {
                return FailureProcessingResult.ProceedWithCommit;
            }
        }
        
        return FailureProcessingResult.Continue;
    }
}
