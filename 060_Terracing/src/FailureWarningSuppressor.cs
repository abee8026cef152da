/*
 * Resolves chosen Revit failures while a transaction's failures are processed, so that the
 * transaction can commit. For each failure message it deletes all pending warnings and then checks
 * the message's definition against the suppressed list. On a match it applies the DeleteElements
 * resolution when one is offered and requests ProceedWithCommit; this handler leaves other
 * messages unresolved.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;

internal static class FailureWarningSuppressor
{
    private static List<FailureDefinitionId> GetSuppressedFailures()
    {
        List<FailureDefinitionId> failureIds = new List<FailureDefinitionId>
        {
            BuiltInFailures.SlabFailures.CantileverValueTooBig,
            BuiltInFailures.CutFailures.HostCutoutForInsertionFailure,
            BuiltInFailures.CreationFailures.CannotCreateCutoutError
        };
        return failureIds;
    }

    public static void OnFailuresProcessing(object sender, FailuresProcessingEventArgs e)
    {
        FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
        foreach (FailureMessageAccessor failureMessage in failuresAccessor.GetFailureMessages())
        {
            failuresAccessor.DeleteAllWarnings();
            Guid failureGuid = failureMessage.GetFailureDefinitionId().Guid;
            // Matching is by Guid, and the list is rebuilt by each call, so once per message.
            if (GetSuppressedFailures().Exists(id => id.Guid == failureGuid))
            {
                if (failureMessage.HasResolutionOfType(FailureResolutionType.DeleteElements))
                {
                    failureMessage.SetCurrentResolutionType(FailureResolutionType.DeleteElements);
                    failuresAccessor.ResolveFailure(failureMessage);
                }
                e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
            }
        }
    }
}
