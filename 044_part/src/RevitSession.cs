/*
 * Keeps process-wide Revit state in static fields: the application and UI application, the active
 * document and UI document, the open views, and walls, solids, picked points and run flags.
 * Initialize fills these from a document and stores a new ExternalEvent in each handler's static
 * field. ReleaseSession unsubscribes events, clears those handler fields and resets the
 * collections and flags. Code that dereferences these fields, such as the tolerance check in
 * GeometryHelper2.BuildCurveLoops, depends on Initialize having run. SetPendingRequest and
 * GetPendingRequest share the result of the last stored Raise.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class RevitSession
{
	public static ExternalEventRequest GetPendingRequest()
	{
		return RevitSession.pendingRequest;
	}

	/// <summary>
	/// Stores the outcome of a Raise call, as UndoRedoHandler does with CommandRouter.abo, so later
	/// callers can read it through GetPendingRequest.
	/// </summary>
	public static void SetPendingRequest(ExternalEventRequest request)
	{
		RevitSession.pendingRequest = request;
		NativeWindowHelper.RestoreRevitForeground();
	}

	/// <summary>
	/// Order matters here. RevitApplication and ActiveUiDocument are derived from ActiveDocument,
	/// and UiApplication from the UI document, so document must not be null.
	/// </summary>
	public static void Initialize(Document document)
	{
		RevitSession.ActiveDocument = document;
		RevitSession.RevitApplication = RevitSession.ActiveDocument.Application;
		RevitSession.ActiveUiDocument = new UIDocument(RevitSession.ActiveDocument);
		RevitSession.UiApplication = RevitSession.ActiveUiDocument.Application;
		UIDocument uidocument = RevitSession.ActiveUiDocument;
		// Resolves the id of each open UI view to its element. Cast<View> throws if any of those
		// elements is not a View.
		RevitSession.Views = uidocument.GetOpenUIViews()
			.Select((UIView uiv) => uiv.ViewId)
			.Select((ElementId id) => RevitSession.ActiveUiDocument.Document.GetElement(id))
			.Cast<View>()
			.ToList<View>();
		RevitSession.ActiveView3D = null;
		RevitSession.MainController = new SavedViewState();
		RevitSession.MainController.mk(RevitSession.ActiveUiDocument);
		// One ExternalEvent per handler, each kept in that handler's static field. ReleaseSession
		// sets every one of these back to null.
		CommandRouter.abo = ExternalEvent.Create(new CommandRouter());
		OpeningApplyHandler.ExternalEventRequest = ExternalEvent.Create(new OpeningApplyHandler());
		UndoRedoHandler.UndoRedoEvent = ExternalEvent.Create(new UndoRedoHandler());
		UndoLastChangeHandler.SetExternalEvent(ExternalEvent.Create(new UndoLastChangeHandler()));
		ExternalEventHandler.SetExternalEvent(ExternalEvent.Create(new ExternalEventHandler()));
		UndoRedoEventHandler.SetExternalEvent(ExternalEvent.Create(new UndoRedoEventHandler()));
		ActiveViewSwitchHandler.SwitchEvent = ExternalEvent.Create(new ActiveViewSwitchHandler());
		ParameterNudgeHandler.RequestEvent = ExternalEvent.Create(new ParameterNudgeHandler());
		ExternalEventHandler2.ExternalEventRequest = ExternalEvent.Create(new ExternalEventHandler2());
		DocumentLabels.IsInitialized = false;
		DragSelectionState.DisableDragOnSelection();
	}

	/// <summary>
	/// Detaches updaters and document hooks first, while ActiveDocument is still set. Then it
	/// removes the application and UI event subscriptions, and last it resets the session fields.
	/// </summary>
	public static void ReleaseSession()
	{
		UpdaterRegistration.UnregisterUpdaters(RevitSession.ActiveDocument);
		DocumentChangeHooks.DetachFromDocument(RevitSession.ActiveDocument);
		RibbonTabWatcher.Detach();
		// Any failure while unsubscribing is swallowed, so the field reset below always runs.
		try
		{
			bool hasApplication = RevitSession.RevitApplication != null;
			if (hasApplication)
			{
				Autodesk.Revit.ApplicationServices.Application application = RevitSession.RevitApplication;
				EventHandler<FailuresProcessingEventArgs> eventHandler;
				EventHandler<FailuresProcessingEventArgs> eventHandler2;
				// Each delegate is cached in EventHandlers and built on first use. A new delegate
				// for the same static method compares equal to one added earlier, and removing a
				// delegate that was never added does nothing, so the unsubscribe works either way.
				if ((eventHandler = RevitSession.EventHandlers.FailuresProcessedHandler) == null)
				{
					eventHandler2 = (RevitSession.EventHandlers.FailuresProcessedHandler = new EventHandler<FailuresProcessingEventArgs>(FailureHandler.OnFailuresProcessing));
					eventHandler = eventHandler2;
				}
				application.FailuresProcessing -= eventHandler;
				Autodesk.Revit.ApplicationServices.Application application2 = RevitSession.RevitApplication;
				EventHandler<DocumentClosingEventArgs> eventHandler3;
				EventHandler<DocumentClosingEventArgs> eventHandler4;
				if ((eventHandler3 = RevitSession.EventHandlers.DocumentClosingHandler) == null)
				{
					eventHandler4 = (RevitSession.EventHandlers.DocumentClosingHandler = new EventHandler<DocumentClosingEventArgs>(ViewEventHandlers.OnDocumentClosing));
					eventHandler3 = eventHandler4;
				}
				application2.DocumentClosing -= eventHandler3;
			}
			bool hasUiApplication = RevitSession.UiApplication != null;
			if (hasUiApplication)
			{
				UIApplication uiapplication = RevitSession.UiApplication;
				EventHandler<ViewActivatingEventArgs> eventHandler5;
				EventHandler<ViewActivatingEventArgs> eventHandler6;
				if ((eventHandler5 = RevitSession.EventHandlers.ViewActivatingHandler) == null)
				{
					eventHandler6 = (RevitSession.EventHandlers.ViewActivatingHandler = new EventHandler<ViewActivatingEventArgs>(ViewEventHandlers.OnViewActivating));
					eventHandler5 = eventHandler6;
				}
				uiapplication.ViewActivating -= eventHandler5;
				UIApplication uiapplication2 = RevitSession.UiApplication;
				EventHandler<ApplicationClosingEventArgs> eventHandler7;
				EventHandler<ApplicationClosingEventArgs> eventHandler8;
				if ((eventHandler7 = RevitSession.EventHandlers.ApplicationClosingHandler) == null)
				{
					eventHandler8 = (RevitSession.EventHandlers.ApplicationClosingHandler = new EventHandler<ApplicationClosingEventArgs>(ViewEventHandlers.OnApplicationClosing));
					eventHandler7 = eventHandler8;
				}
				uiapplication2.ApplicationClosing -= eventHandler7;
			}
		}
		catch
		{
		}
		// From here on, code that dereferences these fields gets null until Initialize runs again.
		RevitSession.RevitApplication = null;
		RevitSession.UiApplication = null;
		RevitSession.ActiveUiDocument = null;
		RevitSession.ActiveDocument = null;
		RevitSession.Updater = null;
		CommandRouter.abo = null;
		OpeningApplyHandler.ExternalEventRequest = null;
		UndoRedoHandler.UndoRedoEvent = null;
		UndoLastChangeHandler.SetExternalEvent(null);
		ExternalEventHandler.SetExternalEvent(null);
		UndoRedoEventHandler.SetExternalEvent(null);
		ActiveViewSwitchHandler.SwitchEvent = null;
		ParameterNudgeHandler.RequestEvent = null;
		ExternalEventHandler2.ExternalEventRequest = null;
		CommandRouter.abp = null;
		CommandRouter.abn = LineLayouts.CommandKind.ach;
		RevitSession.Walls = new List<Wall>();
		RevitSession.ActiveView3D = null;
		RevitSession.Views = new List<View>();
		RevitSession.MainController = null;
		RevitSession.WallSolids = new Dictionary<Wall, List<Solid>>();
		RevitSession.ViewEditor = null;
		RevitSession.Parameters = new List<Parameter>();
		RevitSession.WallSymbol = null;
		RevitSession.PendingEdits = new List<SolidGroupBuilder>();
		RevitSession.SelectedIndex = -1;
		RevitSession.DirectShapeCache = null;
		RevitSession.TargetLevel = null;
		RevitSession.StartPoints = new List<XYZ>();
		RevitSession.EndPoints = new List<XYZ>();
		WallSegmenter.Records = new List<CurveSample>();
		RevitSession.IsCancelled = false;
		RevitSession.IsRunning = false;
		RevitSession.IsDirty = false;
		DocumentLabels.IsInitialized = false;
		DocumentLabels.IsBusy = false;
	}

	public static Autodesk.Revit.ApplicationServices.Application RevitApplication;

	public static UIApplication UiApplication;

	public static UIDocument ActiveUiDocument;

	public static Document ActiveDocument;

	public static int ReentryCount = 0;

	public static WalEditorAdvancedServices.UpdaterController Updater = null;

	public static List<Wall> Walls = new List<Wall>();

	public static View3D ActiveView3D;

	public static List<View> Views = new List<View>();

	public static SavedViewState MainController;

	public static Dictionary<Wall, List<Solid>> WallSolids = new Dictionary<Wall, List<Solid>>();

	public static WallLoopAnalyzer ViewEditor;

	public static List<Parameter> Parameters = new List<Parameter>();

	public static FamilySymbol WallSymbol = null;

	public static List<SolidGroupBuilder> PendingEdits = new List<SolidGroupBuilder>();

	public static int SelectedIndex = -1;

	public static DirectShape DirectShapeCache;

	public static Level TargetLevel = null;

	public static List<XYZ> StartPoints = new List<XYZ>();

	public static List<XYZ> EndPoints = new List<XYZ>();

	public static bool IsRunning = false;

	public static bool IsCancelled = false;

	public static bool IsDirty = false;

	/// <summary>
	/// Starts as Accepted, so GetPendingRequest reports Accepted before any request is stored.
	/// ReleaseSession does not reset it.
	/// </summary>
	private static ExternalEventRequest pendingRequest = ExternalEventRequest.Accepted;

	private static class EventHandlers
	{
		public static EventHandler<FailuresProcessingEventArgs> FailuresProcessedHandler;

		public static EventHandler<DocumentClosingEventArgs> DocumentClosingHandler;

		public static EventHandler<ViewActivatingEventArgs> ViewActivatingHandler;

		public static EventHandler<ApplicationClosingEventArgs> ApplicationClosingHandler;
	}
}
