/*
 * Runs in Revit's API context when UndoRedoEvent is raised and the active document passes
 * validation. It rolls the document back through the quick-access toolbar's undo list to the
 * newest entry equal to DocumentLabels.brr, with DocumentChangeHooks listening to DocumentChanged.
 * If no such entry exists, it raises the CommandRouter event instead and records the result in
 * RevitSession.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UIFrameworkServices;

internal sealed class UndoRedoHandler : IExternalEventHandler
{
	public string GetName()
	{
		return StringDecoder.aza(117545230);
	}

	public void Execute(UIApplication adt)
	{
		bool flag = !DocumentValidator.IsActiveDocumentValid(adt);
		if (!flag)
		{
			List<string> list = QuickAccessToolBarService.collectUndoRedoItems(true).ToList<string>();
			// Counts the entries up to and including the last match. For [a, brr, b], LastIndexOf
			// gives 1, so num is 2. With no match, -1 + 1 gives 0.
			int num = list.LastIndexOf(DocumentLabels.brr) + 1;
			bool flag2 = num > 0;
			if (flag2)
			{
				Autodesk.Revit.ApplicationServices.Application application = RevitSession.RevitApplication;
				EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> eventHandler;
				EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> eventHandler2;
				if ((eventHandler = UndoRedoHandler.DocumentChangedHandlers.DocumentChangedHandler) == null)
				{
					eventHandler2 = (UndoRedoHandler.DocumentChangedHandlers.DocumentChangedHandler = new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChangeHooks.OnDocumentChanged));
					eventHandler = eventHandler2;
				}
				application.DocumentChanged += eventHandler;
				// Any exception from the toolbar undo is swallowed, and the DocumentChanged
				// subscription stays in place.
				try
				{
					QuickAccessToolBarService.performMultipleUndoRedoOperations(true, num);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				CommandRouter.abn = LineLayouts.CommandKind.cag;
				RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
			}
		}
	}

	public static ExternalEvent UndoRedoEvent;

	private static class DocumentChangedHandlers
	{
		public static EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChangedHandler;
	}
}
