/*
 * Failure preprocessor that Set attaches to a transaction. It deletes each warning except the
 * overlay-railings one. At the first non-warning failure it stops scanning: an overlay failure is
 * left to normal processing, and any other failure is resolved with a request to proceed with the
 * commit.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteRailing.Messages;

namespace PasteRailing.Common.FailureProcesors;

public class ErrorSwallower : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        IList<FailureMessageAccessor> list = failuresAccessor.GetFailureMessages();

        foreach (FailureMessageAccessor f in list)
        {
            // Severity is read from each message, not from the accessor as a whole.
            FailureSeverity severity = f.GetSeverity();
            f.GetFailureDefinitionId();

            if (severity == FailureSeverity.Warning)
            {
                if (!f.GetFailureDefinitionId().Guid.Equals(OverlayRailingsMessage.Guid)) failuresAccessor.DeleteWarning(f);
            }
            else
            {
                if (f.GetFailureDefinitionId().Guid.Equals(OverlayRailingsMessage.Guid))
                    return FailureProcessingResult.Continue;

                failuresAccessor.ResolveFailure(f);
                // Returning here leaves any later messages in the list unvisited.
                return FailureProcessingResult.ProceedWithCommit;
            }
        }

        return FailureProcessingResult.Continue;
    }

    public static void Set(Transaction trans)
    {
        FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();

        failOpt.SetFailuresPreprocessor(new ErrorSwallower());
        trans.SetFailureHandlingOptions(failOpt);
    }
}
