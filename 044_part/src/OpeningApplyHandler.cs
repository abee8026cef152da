/*
 * External event handler that runs on Revit's API thread for the currently selected pending edit.
 * It turns that edit's solids into a highlighted direct shape and makes sure a 3D section-box view
 * exists. Both transactions sit in one group that is assimilated into a single undo step.
 * Afterwards, the result of ViewGeometryHelpers.aez chooses the path. Clear raises
 * ExternalEventRequest again and Finish raises another handler's event, and both return early.
 * Undo or any other result resets the session flags and refreshes the toolbar buttons. All state
 * is shared through static RevitSession members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HeightWallChanger.Interface.Controls;
using HeightWallChanger.Interface.Tools;
using System.Collections.Generic;
using System.Linq;
using UIFrameworkServices;

internal sealed class OpeningApplyHandler : IExternalEventHandler
{
	/// <summary>
	/// Must be assigned before Execute reaches the Clear branch, which raises it.
	/// </summary>
	public static ExternalEvent ExternalEventRequest;

	public string GetName()
	{
		return StringDecoder.aza(117545030);
	}

	public void Execute(UIApplication app)
	{
		if (DocumentValidator.IsActiveDocumentValid(app))
		{
			List<string> list = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
			// SelectedIndex must be a valid index into PendingEdits, or this lookup throws.
			SolidGroupBuilder heLevel = RevitSession.PendingEdits[RevitSession.SelectedIndex];
			using (TransactionGroup transactionGroup = new TransactionGroup(RevitSession.ActiveDocument))
			{
				transactionGroup.Start(DocumentLabels.brr);
				using (Transaction transaction = new Transaction(RevitSession.ActiveDocument))
				{
					transaction.Start(StringDecoder.aza(117545384));
					// Flattens the third component of every solid group into one list.
					List<Solid> list2 = heLevel.SolidGroups.SelectMany(p => p.Item3).ToList();
					RevitSession.DirectShapeCache = DirectShapeFactory.CreateShapeFromCurves(RevitSession.ActiveDocument, list2, DocumentLabels.bru, BuiltInCategory.OST_Walls);
					ViewOverrideTools.ApplyHalftoneOverrides(RevitSession.ActiveDocument, RevitSession.Views, new List<Element> { RevitSession.DirectShapeCache }, ViewOverrideTools.HighlightColor);
					transaction.Commit();
				}
				// A new 3D view is made only when the cached one is null or no longer valid.
				if (!(((Element)RevitSession.ActiveView3D)?.IsValidObject ?? false))
				{
					using Transaction transaction2 = new Transaction(RevitSession.ActiveDocument);
					transaction2.Start(StringDecoder.aza(117546602));
					RevitSession.ActiveView3D = ViewBuilder.CreateSectionBoxView(RevitSession.ActiveDocument, true);
					transaction2.Commit();
				}
				transactionGroup.Assimilate();
			}
			try
			{
				RevitSession.MainController.mk();
			}
			catch
			{
			}
			LineLayouts.dx state = ViewGeometryHelpers.aez(RevitSession.SelectedIndex, false, true);
			if (state.Equals(LineLayouts.dx.Undo))
			{
				RibbonTabWatcher.Attach();
			}
			else if (state.Equals(LineLayouts.dx.Clear))
			{
				ExternalEventRequest.Raise();
				NativeWindowHelper.RestoreRevitForeground();
				return;
			}
			else if (state.Equals(LineLayouts.dx.Finish))
			{
				RevitSession.SetPendingRequest(ExternalEventHandler.GetExternalEvent().Raise());
				return;
			}
			// Reached for Undo and for any result other than Clear or Finish.
			RevitSession.IsRunning = false;
			RevitSession.IsCancelled = false;
			RevitSession.IsDirty = false;
			// All buttons are first disabled, then re-enabled by position. For example, with 3
			// edits, index 1 enables undo and redo, index 2 enables only undo, and index 0 enables
			// only redo and also disables finish and delete-edge.
			try
			{
				CommandRouter.abp.btnUndo.Content = new UndoDisable();
				CommandRouter.abp.btnRedo.Content = new RedoDisable();
				CommandRouter.abp.btnUndo.IsEnabled = false;
				CommandRouter.abp.btnRedo.IsEnabled = false;
				CommandRouter.abp.Refresh();
			}
			catch
			{
			}
			if (RevitSession.SelectedIndex > 0)
			{
				try
				{
					CommandRouter.abp.btnUndo.Content = new UndoEnable();
					CommandRouter.abp.btnUndo.IsEnabled = true;
					CommandRouter.abp.Refresh();
				}
				catch
				{
				}
			}
			if (RevitSession.SelectedIndex < RevitSession.PendingEdits.Count - 1)
			{
				try
				{
					CommandRouter.abp.btnRedo.Content = new RedoEnable();
					CommandRouter.abp.btnRedo.IsEnabled = true;
					CommandRouter.abp.Refresh();
				}
				catch
				{
				}
			}
			try
			{
				CommandRouter.abp.btnFinish.IsEnabled = !RevitSession.SelectedIndex.Equals(0);
				CommandRouter.abp.btnDeleteEdge.IsEnabled = !RevitSession.SelectedIndex.Equals(0);
				CommandRouter.abp.Refresh();
			}
			catch
			{
			}
			try
			{
				CommandRouter.abp.IsEnabled = true;
				CommandRouter.abp.Refresh();
			}
			catch
			{
			}
			try
			{
				// Moves the cursor to the centre of the active view's window, sends a middle
				// click, and puts the cursor back. Any failure, including no matching open view,
				// is ignored.
				UIView obj = RevitSession.ActiveUiDocument.GetOpenUIViews().First((UIView p) => p.ViewId.IntegerValue.Equals(RevitSession.ActiveUiDocument.ActiveView.Id.IntegerValue));
				Autodesk.Revit.DB.Rectangle windowRectangle = obj.GetWindowRectangle();
				global::System.Drawing.Point point = new global::System.Drawing.Point((windowRectangle.Left + windowRectangle.Right) / 2, (windowRectangle.Bottom + windowRectangle.Top) / 2);
				NativeWindowHelper.GetCursorPos(out var cursor);
				NativeWindowHelper.SetCursorPos(point.X, point.Y);
				NativeWindowHelper.ClickMiddleButton();
				NativeWindowHelper.SetCursorPos(cursor.X, cursor.Y);
			}
			catch
			{
			}
		}
	}
}
