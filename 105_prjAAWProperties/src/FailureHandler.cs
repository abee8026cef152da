/*
 * Handles a Revit FailuresProcessing event: it deletes all warnings, then resolves each remaining
 * failure with its default resolution and asks Revit to go on with the commit.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal static class FailureHandler
{
    public static void OnFailuresProcessing(object sender, EventArgs e)
    {
        FailuresProcessingEventArgs args = e as FailuresProcessingEventArgs;
        FailuresAccessor failuresAccessor = args.GetFailuresAccessor();

        failuresAccessor.DeleteAllWarnings();
        IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
        foreach (FailureMessageAccessor failureMessageAccessor in failureMessages)
        {
            failureMessageAccessor.SetCurrentResolutionType(FailureResolutionType.Default);
            failuresAccessor.ResolveFailure(failureMessageAccessor);
            // The result is set inside the loop, so it changes only when at least one failure
            // remains after the warnings are deleted.
            args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
        }
    }
}
