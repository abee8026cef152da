/// <summary>
/// Keeps one sketch-plane factory per Revit view and prepares the active graphical view for
/// work-plane use. Initialize must run first, because it captures the active UI document and
/// document and creates the factory map that ApplyActiveView and ResetAll read. ApplyActiveView
/// builds or reuses a factory for the active view, for 3D and plan views only. On a factory's first
/// use it hides, activates and overrides its settings, each in its own committed transaction, and
/// it resets view settings on every call. The ViewActivated handler, once subscribed, only updates
/// the shared view-state manager and selection synchronizer.
/// </summary>
internal sealed class ViewActivationHandler : IActivationWatcher
{
    private readonly ViewStateManager viewStateManager;
    private readonly SelectionSynchronizer selectionSynchronizer;
    /// <summary>
    /// Both fields are set only by LoadActiveDocument, so a later document switch is not picked up
    /// until Initialize runs again.
    /// </summary>
    private Autodesk.Revit.UI.UIDocument uiDocument;
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Keyed by view id; views that are neither 3D nor plan are stored with a null factory.
    /// </summary>
    private System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory> factories;
    public ViewActivationHandler(ViewStateManager viewStateManager, SelectionSynchronizer selectionSynchronizer)
    {
        this.viewStateManager = viewStateManager;
        this.selectionSynchronizer = selectionSynchronizer;
    }
    public void Initialize(Autodesk.Revit.UI.UIApplication application)
    {
        this.LoadActiveDocument(application);
        // Re-running Initialize replaces the map, which drops the factories and their activation
        // state for every earlier view.
        this.factories = new System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory>();
    }
    private void LoadActiveDocument(Autodesk.Revit.UI.UIApplication application)
    {
        uiDocument = application.ActiveUIDocument;
        document = application.ActiveUIDocument.Document;
    }
    private void OnViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs args)
    {
        // Does not call ApplyActiveView itself; it only records the activated state and calls the
        // synchronizer's s method.
        viewStateManager.af(ViewState.Activated);
        selectionSynchronizer.s();
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory CreateFactory(Autodesk.Revit.DB.View view)
    {
        Autodesk.Revit.DB.View3D view3D = view as Autodesk.Revit.DB.View3D;
        Autodesk.Revit.DB.ViewPlan viewPlan;
        bool is3D = view3D != null;
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory;
        // View3D is tested first; other views fall through to the plan check and otherwise get
        // null, which ApplyActiveView ignores.
        if (is3D)
        {
            factory = new Plane3DFactory(view3D);
        }
        else
        {
            viewPlan = view as Autodesk.Revit.DB.ViewPlan;
            bool isNotPlan = viewPlan == null;
            if (isNotPlan)
            {
                factory = null;
            }
            else
            {
                factory = new PlanViewFactory(viewPlan);
            }
        }
        return factory;
    }
    public void ApplyActiveView()
    {
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.GetOrCreateFactory(uiDocument.ActiveGraphicalView);
        bool noFactory = factory == null;
        if (noFactory)
        {
        }
        else
        {
            // Hide, Activate and OverrideSettings run in that order, and only while the factory
            // reports that it is not activated; ResetViewSettings below runs every time.
            bool notActivated = !factory.IsActivated;
            if (notActivated)
            {
                this.Hide(factory);
                this.Activate(factory);
                this.OverrideSettings(factory);
            }
            this.ResetViewSettings(factory);
        }
    }
    private void Hide(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory)
    {
        // Each step commits in its own transaction, so an exception in a later step leaves the
        // earlier committed steps in place.
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try
        {
            transaction.Start(StringResources.GetString(157588870));
            factory.Hide();
            transaction.Commit();
        }
        finally
        {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private void ResetViewSettings(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory)
    {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try
        {
            transaction.Start(StringResources.GetString(157588906));
            factory.ResetViewSettings();
            transaction.Commit();
        }
        finally
        {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory GetOrCreateFactory(Autodesk.Revit.DB.View view)
    {
        // FindFactory returns null both for a missing id and for a stored null, so in either case
        // CreateFactory runs and the map entry is overwritten.
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.FindFactory(view) ?? this.AddFactory(view);
        return factory;
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory AddFactory(Autodesk.Revit.DB.View view)
    {
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.CreateFactory(view);
        // Indexer assignment replaces any existing entry for the id instead of throwing, as Add
        // would.
        this.factories[view.Id] = factory;
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory result = factory;
        return result;
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory FindFactory(Autodesk.Revit.DB.View view)
    {
        bool missing = !this.factories.ContainsKey(view.Id);
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory;
        if (missing)
        {
            factory = null;
        }
        else
        {
            factory = this.factories[view.Id];
        }
        return factory;
    }
    private void OverrideSettings(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory)
    {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try
        {
            transaction.Start(StringResources.GetString(157588917));
            factory.OverrideSettingsForWorkPlane();
            transaction.Commit();
        }
        finally
        {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private void Activate(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory)
    {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try
        {
            transaction.Start(StringResources.GetString(157588917));
            factory.Activate();
            transaction.Commit();
        }
        finally
        {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    public void ResetAll()
    {
        foreach (VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory in this.factories.Values)
        {
            // Skips the null entries stored for views that have no factory.
            bool hasFactory = factory != null;
            if (hasFactory)
            {
                factory.Reset();
            }
        }
    }
    public void Subscribe(Autodesk.Revit.UI.UIApplication application)
    {
        // Each call adds another handler, so subscribing twice runs OnViewActivated twice per
        // activation.
        application.ViewActivated += new System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(this.OnViewActivated);
    }
    public void Unsubscribe(Autodesk.Revit.UI.UIApplication application)
    {
        // A new delegate for the same instance method compares equal to the subscribed one, so
        // this removes one earlier subscription.
        application.ViewActivated -= new System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(this.OnViewActivated);
    }
}
