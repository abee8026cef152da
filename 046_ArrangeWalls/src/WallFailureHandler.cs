/*
 * Handles the failures-processing event during wall creation. It deletes every warning, then
 * resolves three wall-creation errors by moving elements when that resolution is offered, and asks
 * for the transaction to commit.
 */
using ArrangeWalls.Common;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

internal static class WallFailureHandler
{
    /// <summary>
    /// The errors this handler tries to resolve; any other failure is left untouched.
    /// </summary>
    private static List<FailureDefinitionId> wallFailureIds = new List<FailureDefinitionId>()
    {
    BuiltInFailures.CreationFailures.CannotMakeWall,
    BuiltInFailures.CreationFailures.CannotDrawWallsError,
    BuiltInFailures.CreationFailures.CannotDrawWalls
    };
    public static void OnFailuresProcessing(object sender, EventArgs e)
    {
        FailuresProcessingEventArgs failuresArgs = e as FailuresProcessingEventArgs;
        FailuresAccessor accessor = failuresArgs.GetFailuresAccessor();
        // Warnings are deleted whatever their id, before any error is examined.
        accessor.DeleteAllWarnings();
        foreach (FailureMessageAccessor failure in accessor.GetFailureMessages())
        {
            // Only the ids in the list above that offer MoveElements are resolved, and
            // the commit result is set for each one resolved.
            if (!wallFailureIds.Contains(failure.GetFailureDefinitionId())
                || !failure.HasResolutionOfType(FailureResolutionType.MoveElements))
                continue;
            failure.SetCurrentResolutionType(FailureResolutionType.MoveElements);
            accessor.ResolveFailure(failure);
            failuresArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
        }
    }
}
