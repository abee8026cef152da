/*
 * Runs as a Revit external event: when the active document is valid, it looks up a label in the
 * quick access toolbar's undo list and either undoes back through it or raises a reset-height
 * request instead. The static external event reference is stored and read through the get and set
 * accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using UIFrameworkServices;

internal sealed class ExternalEventHandler : IExternalEventHandler
{
	public ExternalEventHandler()
	{
	}

	public static ExternalEvent GetExternalEvent()
	{
		return ExternalEventHandler.externalEvent;
	}

	public static void SetExternalEvent(ExternalEvent value)
	{
		ExternalEventHandler.externalEvent = value;
	}

	public string GetName()
	{
		return StringDecoder.aza(117545464);
	}

	public void Execute(UIApplication uiapp)
	{
		bool flag = !DocumentValidator.IsActiveDocumentValid(uiapp);
		if (flag)
		{
			return;
		}

		List<string> list = QuickAccessToolBarService.collectUndoRedoItems(true).ToList<string>();
		// LastIndexOf gives -1 when the label is absent, so num is 0 and the else branch runs; if
		// the label is found at index 2, num is 3 and three undo steps are requested.
		int num = list.LastIndexOf(DocumentLabels.brp) + 1;
		bool flag2 = num > 0;
		if (flag2)
		{
			Autodesk.Revit.ApplicationServices.Application application = RevitSession.RevitApplication;
			// The delegate is built once and cached in UndoEventCache; it is attached before the
			// undo so that OnHeightUndoChanged receives the DocumentChanged events the undo
			// causes.
			EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> documentChangedHandler = ExternalEventHandler.UndoEventCache.DocumentChangedHandler;
			if (documentChangedHandler == null)
			{
				documentChangedHandler = new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChangeHooks.OnHeightUndoChanged);
				ExternalEventHandler.UndoEventCache.DocumentChangedHandler = documentChangedHandler;
			}
			application.DocumentChanged += documentChangedHandler;

			QuickAccessToolBarService.performMultipleUndoRedoOperations(true, num);
		}
		else
		{
			CommandRouter.abn = LineLayouts.CommandKind.ResetHeight;
			RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
		}
	}

	private static ExternalEvent externalEvent;

	private static class UndoEventCache
	{
		public static EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChangedHandler;
	}
}
