/*
 * Handles Revit failure processing: each failure message in a transaction is matched by its
 * definition GUID against a short handled list and against a list of warnings to drop. The two
 * handled failures get special treatment and force the transaction to commit, matched warnings are
 * deleted, and every other message is left for Revit. The static flags record that a family
 * failure was seen and that the updater dialog has already been shown.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal sealed partial class FailureHandler
{
	public FailureHandler()
	{
	}

	private static List<FailureDefinitionId> GetHandledFailures()
	{
		List<FailureDefinitionId> list = new List<FailureDefinitionId>
		{
			BuiltInFailures.FamilyFailures.CannotMakeTypeCB,
			BuiltInFailures.DocumentFailures.DUMisbehavingUpdater
		};
		List<FailureDefinitionId> result = list;
		return result;
	}

	private static List<FailureDefinitionId> GetSuppressedWarnings()
	{
		List<FailureDefinitionId> list = new List<FailureDefinitionId>
		{
			BuiltInFailures.OverlapFailures.WallsOverlap,
			BuiltInFailures.InaccurateFailures.InaccurateLine,
			BuiltInFailures.ColumnInsideWallFailures.ColumnInsideWall,
			BuiltInFailures.JoinElementsFailures.CannotKeepJoined,
			BuiltInFailures.JoinElementsFailures.CannotJoinElementsWarn
		};
		List<FailureDefinitionId> result = list;
		return result;
	}

	/// <summary>
	/// e must be FailuresProcessingEventArgs; otherwise the as-cast yields null and the accessor
	/// call throws.
	/// </summary>
	public static void OnFailuresProcessing(object sender, EventArgs e)
	{
		FailuresAccessor failuresAccessor = (e as FailuresProcessingEventArgs).GetFailuresAccessor();

		// Only a document found invalid stops processing; an exception thrown by the check is
		// swallowed, and the messages are still handled.
		try
		{
			Autodesk.Revit.DB.Document doc = failuresAccessor.GetDocument();
			bool flag = !DocumentValidator.IsDocumentValid(doc);
			if (flag)
			{
				return;
			}
		}
		catch (Exception)
		{
		}

		foreach (FailureMessageAccessor failureMessageAccessor in failuresAccessor.GetFailureMessages())
		{
			FailureHandler.GuidHolder holder = new FailureHandler.GuidHolder();

			holder.FailureGuid = failureMessageAccessor.GetFailureDefinitionId().Guid;

			// GetHandledFailures builds a fresh list for each message, and holder.akg is the
			// predicate run against that list.
			bool flag2 = FailureHandler.GetHandledFailures().Exists(new Predicate<FailureDefinitionId>(holder.akg));
			if (flag2)
			{
				bool flag3 = holder.FailureGuid.Equals(BuiltInFailures.FamilyFailures.CannotMakeTypeCB.Guid);
				if (flag3)
				{
					FailureHandler.FamilyFailureHandled = true;

					// Resolution type 3 is applied only when this message offers it;
					// ProceedWithCommit is set either way.
					bool flag4 = failureMessageAccessor.HasResolutionOfType((Autodesk.Revit.DB.FailureResolutionType)3);
					if (flag4)
					{
						failureMessageAccessor.SetCurrentResolutionType((Autodesk.Revit.DB.FailureResolutionType)3);
						failuresAccessor.ResolveFailure(failureMessageAccessor);
					}

					(e as FailuresProcessingEventArgs).SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
				}
				else
				{
					bool flag5 = holder.FailureGuid.Equals(BuiltInFailures.DocumentFailures.DUMisbehavingUpdater.Guid);
					if (flag5)
					{
						string @string = failureMessageAccessor.GetDescriptionText().ToString();
						bool flag6 = @string.Contains(WallRailingUpdater.UpdaterName) || @string.Contains(DeletionUpdater.ads);
						if (flag6)
						{
							// UpdaterWarningShown limits the dialog and the ExternalEventHandler2
							// request to one time, however many matching messages arrive.
							bool flag7 = !FailureHandler.UpdaterWarningShown;
							if (flag7)
							{
								DialogHelper.ShowDialog(DialogHelper.FailureMessage);

								FailureHandler.UpdaterWarningShown = true;

								RevitSession.SetPendingRequest(ExternalEventHandler2.ExternalEventRequest.Raise());
							}
						}

						(e as FailuresProcessingEventArgs).SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
					}
				}
			}
			else
			{
				// Messages that are in neither list fall through untouched.
				bool flag8 = FailureHandler.GetSuppressedWarnings().Exists(new Predicate<FailureDefinitionId>(holder.akh));
				if (flag8)
				{
					failuresAccessor.DeleteWarning(failureMessageAccessor);
				}
			}
		}
	}

	public static bool FamilyFailureHandled;

	public static bool UpdaterWarningShown;

	private sealed partial class GuidHolder
	{
		public GuidHolder()
		{
		}

		public Guid FailureGuid;
	}
}
