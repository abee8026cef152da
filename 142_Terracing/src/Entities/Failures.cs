/*
 * Handles Revit's failure-processing event so a transaction can still commit despite certain
 * errors. Each failure pass clears warnings, then looks for the three listed failure definitions.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;

namespace Terracing.Entities
{
    static class Failures
    {
        /// <summary>
        /// A new list is built on every access because this is an expression-bodied property.
        /// </summary>
        private static List<FailureDefinitionId> FailureDefinitionIdListWarnings =>
          new List<FailureDefinitionId>
          {
                BuiltInFailures.SlabFailures.CantileverValueTooBig,
                BuiltInFailures.CutFailures.HostCutoutForInsertionFailure,
                BuiltInFailures.CreationFailures.CannotCreateCutoutError
          };

        public static void OnFailuresProcessing(object sender, FailuresProcessingEventArgs args)
        {
            FailuresProcessingEventArgs failuresArgs = args;
            FailuresAccessor failuresAccessor = failuresArgs.GetFailuresAccessor();
            IList<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages();
            foreach (FailureMessageAccessor failure in failList)
            {
                // Called once per message in the loop; it removes every warning, not just the
                // current one.
                failuresAccessor.DeleteAllWarnings();
                Guid failureId = failure.GetFailureDefinitionId().Guid;
                // Matching is done on the GUID text of the failure definition.
                if (FailureDefinitionIdListWarnings.Exists(x => x.Guid.ToString().Equals(failureId.ToString())))
                {
                    // When deleting the offending elements is offered, that resolution is chosen;
                    // either way, a listed failure marks the result as ProceedWithCommit.
                    if (failure.HasResolutionOfType(FailureResolutionType.DeleteElements))
                    {
                        failure.SetCurrentResolutionType(FailureResolutionType.DeleteElements);
                        failuresAccessor.ResolveFailure(failure);
                    }
                    failuresArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                }
            }
        }
    }
}
