/*
 * Failure preprocessor for transactions: it deletes each warning and, on the first non-warning
 * message, resolves that message and asks Revit to commit.
 */
using Autodesk.Revit.DB;
using static RevitFloorHoleCaps.IoC.IoCContainer;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public class DeleteAllWarnings : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
        {
            foreach (FailureMessageAccessor f in a.GetFailureMessages())
            {
                // The severity is read from each message, so warnings and errors in one pass
                // take their own branch.
                FailureSeverity fseverity = f.GetSeverity();
                FailureDefinitionId id = f.GetFailureDefinitionId();

                if (fseverity == FailureSeverity.Warning)
                {
                    a.DeleteWarning(f);
                }
                else
                {
                    a.ResolveFailure(f);
                    // Returns at once, so messages after the first error are not visited in this
                    // pass; ProceedWithCommit makes Revit run failure processing again.
                    return FailureProcessingResult.ProceedWithCommit;
                }

            }
            // Reached only when every message was a warning or there were none; Continue lets the
            // commit go on.
            return FailureProcessingResult.Continue;

        }

    }
}
