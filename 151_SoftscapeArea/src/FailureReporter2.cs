/*
 * Registers one Revit failure definition under a fixed GUID, with Error severity and a
 * delete-elements resolution, and posts it against given elements. DefineFailure does its work
 * once per process, keyed on the static id. ReportFailure calls it when needed, then posts a
 * message naming the failing elements and offering to delete them.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class FailureReporter2
{
	private static readonly Guid FailureGuid = new Guid(ResourceStrings.ahr(-1037883300));

	private static FailureDefinitionId failureDefinitionId;

	public static void DefineFailure()
	{
		if (failureDefinitionId != null)
		{
			return;
		}
		// The id is stored before the definition is created, so a failed CreateFailureDefinition
		// is not retried on later calls.
		failureDefinitionId = new FailureDefinitionId(FailureGuid);
		try
		{
			string failureText = Localizer.Translate(ResourceStrings.ahr(-1037883351));
			string resolutionText = Localizer.Translate(ResourceStrings.ahr(-1037883229));
			FailureSeverity severity = FailureSeverity.Error;
			FailureDefinition.CreateFailureDefinition(failureDefinitionId, severity, failureText).AddResolutionType(FailureResolutionType.DeleteElements, resolutionText, typeof(DeleteElements));
		}
		catch (Exception)
		{
		}
	}

	public static bool ReportFailure(Document doc, List<ElementId> elementIds)
	{
		if (failureDefinitionId == null)
		{
			DefineFailure();
		}
		try
		{
			FailureMessage val = new FailureMessage(failureDefinitionId);
			val.SetFailingElements(elementIds);
			val.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elementIds));
			doc.PostFailure(val);
			return true;
		}
		catch (Exception)
		{
			// False tells the caller that nothing was posted.
			return false;
		}
	}
}
