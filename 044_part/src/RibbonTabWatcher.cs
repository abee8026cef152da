/*
 * Watches a contextual Revit ribbon tab and, when one named property of it changes, decides which
 * external event to raise for the element tracked in SelectedElementId. Attach subscribes the
 * handler and Detach removes it. Every path that raises an event calls Detach first, and each
 * raised request is handed to RevitSession.SetPendingRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using UIFrameworkServices;
internal static class RibbonTabWatcher
{
	/// <summary>
	/// This lookup runs once, when the type loads, and it stays null if the tab does not exist yet;
	/// that is why Attach and Detach search again.
	/// </summary>
	private static Autodesk.Windows.RibbonTab ribbonTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault((Autodesk.Windows.RibbonTab tab) => tab.Id.Equals(DocumentLabels.ContextualTabId));
	public static ElementId SelectedElementId = ElementId.InvalidElementId;
	public static bool attached = false;
	public static List<Element> TrackedElements = new List<Element>();
	public static void Attach()
	{
		if (ribbonTab == null)
		{
			ribbonTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault((Autodesk.Windows.RibbonTab tab) => tab.Id.Equals(DocumentLabels.ContextualTabId));
		}
		ribbonTab.PropertyChanged += OnRibbonTabPropertyChanged;
		attached = true;
	}
	public static void Detach()
	{
		if (ribbonTab == null)
		{
			ribbonTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault((Autodesk.Windows.RibbonTab tab) => tab.Id.Equals(DocumentLabels.ContextualTabId));
		}
		ribbonTab.PropertyChanged -= OnRibbonTabPropertyChanged;
		attached = false;
	}
	public static void OnRibbonTabPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (!e.PropertyName.Equals(StringDecoder.Decode(117543146)))
		{
			return;
		}
		bool applicationValid = RevitSession.UiApplication?.IsValidObject ?? false;
		if (!applicationValid)
		{
			return;
		}
		if (!DocumentValidator.IsActiveDocumentValid(RevitSession.UiApplication))
		{
			return;
		}
		if (SelectedElementId == null || SelectedElementId == ElementId.InvalidElementId)
		{
			Detach();
			RevitSession.SetPendingRequest(ExternalEventHandler.GetExternalEvent().Raise());
			return;
		}
		QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
		List<string> redoItems = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();
		// When none of the three labels is in the redo list, the watcher acts only if the tracked
		// element has left the current selection. When any of them is there, it detaches and
		// raises the general event instead.
		if (!redoItems.Contains(DocumentLabels.SecondaryUndoLabel) && !redoItems.Contains(DocumentLabels.TertiaryUndoLabel) && !redoItems.Contains(DocumentLabels.PrimaryUndoLabel))
		{
			ElementId selectedId = RevitSession.ActiveUiDocument.Selection.GetElementIds().FirstOrDefault((ElementId id) => id.Equals(SelectedElementId));
			// FirstOrDefault yields null when the tracked id is no longer selected. The view state
			// is captured before the undo event is raised, and a failed capture is ignored so the
			// undo still goes ahead.
			if (selectedId == null)
			{
				try
				{
					RevitSession.MainController = new SavedViewState();
					RevitSession.MainController.Capture(RevitSession.ActiveUiDocument);
				}
				catch
				{
				}
				Detach();
				RevitSession.SetPendingRequest(UndoLastChangeHandler.GetExternalEvent().Raise());
			}
		}
		else
		{
			Detach();
			RevitSession.SetPendingRequest(ExternalEventHandler.GetExternalEvent().Raise());
		}
	}
}
