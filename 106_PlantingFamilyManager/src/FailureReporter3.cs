/*
 * Registers a single warning failure definition under a fixed GUID and lets callers post it to a
 * document. Posting does nothing until registration has set failureId.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;

internal static class FailureReporter3
{
private static readonly Guid FailureGuid = new Guid(StringLookup.Get(726362043));

private static FailureDefinitionId failureId;

public static void RegisterFailureDefinition()
{
	if (!(failureId != (FailureDefinitionId)null))
	{
		failureId = new FailureDefinitionId(FailureGuid);
		// Errors from creation are ignored and failureId stays set either way, so a second call
		// never retries.
		try
		{
			FailureDefinition.CreateFailureDefinition(failureId, FailureSeverity.Warning, LocalizationHelper.Localize(StringLookup.Get(726362000)));
		}
		catch (Exception)
		{
		}
	}
}

public static void PostFailureMessage(Document doc)
{
	if (!(failureId == (FailureDefinitionId)null))
	{
		try
		{
			FailureMessage failureMessage = new FailureMessage(failureId);
			doc.PostFailure(failureMessage);
		}
		catch (Exception)
		{
		}
	}
}
}
