/*
 * Relays Revit view activations within one document to subscribed handlers and remembers the view
 * that was active before the latest switch. ForEachView(UIApplication) captures the document and
 * the starting view, then hooks ViewActivated. Each matching activation, while tracking, hands the
 * open UI views to the activator, records the previous view, and then invokes the handlers with
 * the new view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class ActiveViewTracker2 : IViewIterator
{
    private readonly IViewActivator viewActivator;
    private UIApplication application;
    private Document document;
    private View previousView;
    private bool isTracking;
    private event Action<View> viewChanged;
    public ActiveViewTracker2(IViewActivator viewActivator)
    {
        this.viewActivator = viewActivator;
    }
    public void ForEachView(Action<View> handler)
    {
        viewChanged += handler;
    }
    public void VisitViews(Action<View> handler)
    {
        viewChanged -= handler;
    }
    public View GetPreviousView() => previousView;
    public void ForEachView(UIApplication app)
    {
        application = app;
        document = app.ActiveUIDocument.Document;
        previousView = app.ActiveUIDocument.ActiveGraphicalView;
        isTracking = true;
        application.ViewActivated += OnViewActivated;
    }
    private void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
        if (!e.Document.Equals(document)) return;
        if (!isTracking) return;
        viewActivator.Activate(application.ActiveUIDocument.GetOpenUIViews());
        previousView = e.PreviousActiveView;
        viewChanged?.Invoke(e.CurrentActiveView);
    }
    /// <summary>
    /// Pauses or resumes relaying while the Revit event stays hooked.
    /// </summary>
    public void ForEachView(bool tracking)
    {
        isTracking = tracking;
    }
    public void Detach()
    {
        isTracking = false;
        // application is set only by ForEachView(UIApplication), so that method must run first.
        application.ViewActivated -= OnViewActivated;
    }
}
