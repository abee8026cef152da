/*
 * Posts a Revit failure message for a given failure definition to a document, marking
 * AlignmentFlags.SelectedElement as the failing element when it is valid.
 */
using System;
using Autodesk.Revit.DB;

namespace AlignmentCreator; // the tool's own failure reporter: other parts hold global classes of the same name

internal static class FailureReporter
{
	public static FailureDefinitionId TransactionFailureId;

	public static FailureDefinitionId SecondaryFailureId;

	public static readonly Guid PrimaryGuid = new Guid(ResourceStrings.Get(102797634));

	public static readonly Guid SecondaryGuid = new Guid(ResourceStrings.Get(102797623));

	public static void PostFailure(Document document, FailureDefinitionId failureId)
	{
		if (!(document?.IsValidObject ?? false))
		{
			return;
		}
		try
		{
			using (var val = new TransactionGroup(document)
			{
				IsFailureHandlingForcedModal = false
			})
			using (var transaction = new Transaction(document))
			{
				// A failure is posted inside a transaction. If the document is not already
				// modifiable, a group and a transaction are started here with forced modal
				// handling off, then committed and assimilated into one undo entry. Inside an
				// outer transaction neither is started, and the HasStarted checks skip both.
				if (!document.IsModifiable)
				{
					FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
					failureHandlingOptions.SetForcedModalHandling(false);
					transaction.SetFailureHandlingOptions(failureHandlingOptions);
					val.Start(ResourceStrings.Get(102798056));
					transaction.Start(ResourceStrings.Get(102798069));
				}
				var failureMessage = new FailureMessage(failureId);
				if (AlignmentFlags.SelectedElement?.IsValidObject ?? false)
				{
					failureMessage?.SetFailingElement(AlignmentFlags.SelectedElement.Id);
				}
				document.PostFailure(failureMessage);
				if (transaction.HasStarted())
				{
					transaction.Commit();
				}
				if (val.HasStarted())
				{
					val.Assimilate();
				}
			}
		}
		catch (Exception)
		{
		}
	}
}
