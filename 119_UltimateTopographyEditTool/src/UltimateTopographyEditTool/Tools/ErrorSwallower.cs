/*
 * Failure preprocessor that deletes each warning it meets. At the first non-warning message it
 * resolves that failure and asks Revit to proceed with the commit.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Tools
{
    public class ErrorSwallower : IFailuresPreprocessor
    {

        public Autodesk.Revit.DB.FailureProcessingResult PreprocessFailures(Autodesk.Revit.DB.FailuresAccessor failuresAccessor)
        {
            foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages())
            {
                // Severity is read from each message, so warnings and errors in one pass take
                // their own branch.
                FailureSeverity failureSeverity = failure.GetSeverity();
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (failureSeverity == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(failure);
                }
                else
                {
                    failuresAccessor.ResolveFailure(failure);
                    // Returning here ends the loop, so messages after the first error are not
                    // visited in this pass.
                    return FailureProcessingResult.ProceedWithCommit;
                }
            }
            // Reached when every message was a warning or none were reported.
            return FailureProcessingResult.Continue;
        }
    }
}
