/*
 * Handles an external event on Revit's API thread. It undoes the history back through the last
 * entry carrying the primary undo label, or raises the close command when no such entry exists.
 * The event it serves is stored statically through SetExternalEvent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.UI;
using UIFrameworkServices;
internal sealed class UndoRedoEventHandler : IExternalEventHandler
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static ExternalEvent externalEvent;
	public UndoRedoEventHandler()
	{
	}
	public static ExternalEvent GetExternalEvent()
	{
		return externalEvent;
	}
	public static void SetExternalEvent(ExternalEvent value)
	{
		externalEvent = value;
	}
	public string GetName()
	{
		return StringDecoder.Decode(117545437);
	}
	public void Execute(UIApplication application)
	{
		if (!DocumentValidator.IsActiveDocumentValid(application))
		{
			return;
		}
		List<string> undoItems = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
		// LastIndexOf returns -1 when the label is absent, which makes undoCount 0. When the last
		// match sits at index 3, four entries are undone.
		int undoCount = undoItems.LastIndexOf(DocumentLabels.PrimaryUndoLabel) + 1;
		if (undoCount > 0)
		{
			// The hook is subscribed before undoing so that it sees the changes the undo produces.
			RevitSession.RevitApplication.DocumentChanged += DocumentChangeHooks.OnColorUndoChanged;
			QuickAccessToolBarService.performMultipleUndoRedoOperations(true, undoCount);
		}
		else
		{
			CommandRouter.Command = LineLayouts.CommandKind.Close;
			RevitSession.SetPendingRequest(CommandRouter.CommandEvent.Raise());
		}
	}
}
