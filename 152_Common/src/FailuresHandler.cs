/*
 * Handles failure processing by inspecting each failure message reported for a transaction. It
 * resolves listed failures by deleting the affected elements and silently removes a few listed
 * warnings. ProcessFailures must be attached to an event whose arguments are
 * FailuresProcessingEventArgs, and the two private lists decide which failure definitions it acts
 * on.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal sealed class FailuresHandler
{
	public FailuresHandler()
	{
	}

	private static List<FailureDefinitionId> GetDeletableFailures()
	{
		List<FailureDefinitionId> list = new List<FailureDefinitionId> { BuiltInFailures.FamilyFailures.CannotMakeTypeCB };
		List<FailureDefinitionId> result = list;
		return result;
	}

	private static List<FailureDefinitionId> GetIgnorableWarnings()
	{
		List<FailureDefinitionId> list = new List<FailureDefinitionId>
		{
			BuiltInFailures.OverlapFailures.WallsOverlap,
			BuiltInFailures.InaccurateFailures.InaccurateLine,
			BuiltInFailures.ColumnInsideWallFailures.ColumnInsideWall
		};
		List<FailureDefinitionId> result = list;
		return result;
	}

	public static void ProcessFailures(object sender, EventArgs args)
	{
		FailuresProcessingEventArgs failureArgs = args as FailuresProcessingEventArgs;
		FailuresAccessor failuresAccessor = failureArgs.GetFailuresAccessor();
		foreach (FailureMessageAccessor message in failuresAccessor.GetFailureMessages())
		{
			Guid failureGuid = message.GetFailureDefinitionId().Guid;
			// Matching is done by the definition's Guid, and the list is rebuilt for every message
			// checked.
			if (GetDeletableFailures().Exists((FailureDefinitionId x) => x.Guid.Equals(failureGuid)))
			{
				if (message.HasResolutionOfType(FailureResolutionType.DeleteElements))
				{
					message.SetCurrentResolutionType(FailureResolutionType.DeleteElements);
					failuresAccessor.ResolveFailure(message);
				}
				// Proceed-with-commit is set for any listed failure, even when no delete
				// resolution was available to apply.
				failureArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
			}
			else if (GetIgnorableWarnings().Exists((FailureDefinitionId x) => x.Guid.Equals(failureGuid)))
			{
				// Messages in neither list are left for Revit's normal handling.
				failuresAccessor.DeleteWarning(message);
			}
		}
	}
}
