/*
 * Handles Revit's failure-processing event: it deletes all warnings and resolves three specific
 * failures by deleting the affected elements.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal static class WarningSuppression
{
	private static List<FailureDefinitionId> GetHandledFailures() {
		return new List<FailureDefinitionId>
		{
			BuiltInFailures.SlabFailures.CantileverValueTooBig,
			BuiltInFailures.CutFailures.HostCutoutForInsertionFailure,
			BuiltInFailures.CreationFailures.CannotCreateCutoutError
		};
	}

	public static void OnFailuresProcessing(object sender, FailuresProcessingEventArgs e) {
		FailuresAccessor accessor = e.GetFailuresAccessor();
		foreach (FailureMessageAccessor message in accessor.GetFailureMessages()) {
			// Runs once for each message, clearing all warnings, handled or not.
			accessor.DeleteAllWarnings();
			Guid definitionGuid = message.GetFailureDefinitionId().Guid;
			// The list is matched by Guid; a match commits on, even without a delete resolution.
			if (GetHandledFailures().Exists(id => id.Guid == definitionGuid)) {
				if (message.HasResolutionOfType(FailureResolutionType.DeleteElements)) {
					message.SetCurrentResolutionType(FailureResolutionType.DeleteElements);
					accessor.ResolveFailure(message);
				}
				e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
			}
		}
	}
}
