/*
 * Tracks which graphical view is active in one Revit document and tells subscribers when it
 * changes. Attach records the application, its active document and view, then subscribes to
 * ViewActivated. Each activation from that document, while tracking is on, first refreshes the
 * cut-plane provider's list of open UI views, then stores the new view and invokes the handlers.
 * SetTracking pauses reactions without unsubscribing, and Detach needs a prior Attach because it
 * uses the stored application.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

internal sealed class ActiveViewTracker
{
    private readonly ViewCutPlaneProvider _marker;
    private UIApplication _uiApplication;
    private Document _document;
    private View _activeView;
    private bool _enabled;
    private Action<View> ViewChanged;
    public ActiveViewTracker(ViewCutPlaneProvider marker) => _marker = marker;
    /// <summary>
    /// Adding the same handler twice makes it run twice per change; Remove drops one occurrence.
    /// </summary>
    public void AddViewChangedHandler(Action<View> action) => ViewChanged = (Action<View>)Delegate.Combine(ViewChanged, action);
    public void RemoveViewChangedHandler(Action<View> action) => ViewChanged = (Action<View>)Delegate.Remove(ViewChanged, action);
    public View GetActiveView() => _activeView;
    public void Attach(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _activeView = uiApplication.ActiveUIDocument.ActiveGraphicalView;
        _enabled = true;
        _uiApplication.ViewActivated += OnViewActivated;
    }
    private void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
        // _document is fixed at Attach, so activations in any other open document are ignored.
        bool differentDocuments = !e.Document.Equals(_document);
        if (differentDocuments)
            return;
        bool notEnabled = !_enabled;
        if (notEnabled)
            return;
        _marker.RefreshOpenUiViews(_uiApplication.ActiveUIDocument.GetOpenUIViews());
        // Stores the newly active view; GetActiveView returns the current view
        // after a switch.
        _activeView = e.CurrentActiveView;
        ViewChanged?.Invoke(e.CurrentActiveView);
    }
    public void SetTracking(bool enabled) => _enabled = enabled;
    public void Detach()
    {
        _enabled = false;
        _uiApplication.ViewActivated -= OnViewActivated;
    }
}
