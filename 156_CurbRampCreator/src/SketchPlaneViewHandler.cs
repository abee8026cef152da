/*
 * Keeps one sketch plane factory per view, keyed by view id, and uses it to prepare the work plane
 * of the active view. Each document change runs in its own transaction. Initialize must be called
 * before ApplyActiveView or ResetAll, because it stores the documents and creates the map. While
 * subscribed, switching views clears the pick status and posts an Escape, and ResetAll resets
 * every cached factory.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed class SketchPlaneViewHandler : IGraphicsService
{
    private readonly IHostService hostService;
    private readonly IRefresher refresher;
    private UIDocument uiDocument;
    private Document document;
    /// <summary>
    /// Values may be null for views that are neither 3D views nor plan views.
    /// </summary>
    private Dictionary<ElementId, ISketchPlaneFactory> factories;

    public SketchPlaneViewHandler(IHostService hostService, IRefresher refresher)
    {
        this.hostService = hostService;
        this.refresher = refresher;
    }

    public void Initialize(UIApplication application)
    {
        StoreDocuments(application);
        factories = new Dictionary<ElementId, ISketchPlaneFactory>();
    }

    private void StoreDocuments(UIApplication application)
    {
        uiDocument = application.ActiveUIDocument;
        document = application.ActiveUIDocument.Document;
    }

    private void OnViewActivated(object sender, ViewActivatedEventArgs args)
    {
        // Unlike FinishSelection, which sets Completed, a view switch sets None before the Escape
        // is posted.
        hostService.Status = PickStatus.None;
        refresher.PostEscape();
    }

    private ISketchPlaneFactory CreateFactory(View view)
    {
        if (view is View3D view3D)
        {
            return new SketchPlaneFactory(view3D);
        }
        if (view is ViewPlan viewPlan)
        {
            return new WorkPlaneManager(viewPlan);
        }
        // Other view types get no factory, and ApplyActiveView then returns without doing anything
        // for them.
        return null;
    }

    public void ApplyActiveView()
    {
        ISketchPlaneFactory factory = GetOrCreateFactory(uiDocument.ActiveGraphicalView);
        if (factory == null)
        {
            return;
        }
        // The first use of a factory hides, activates and overrides settings, in that order and
        // each in its own committed transaction; later calls skip straight to the reset.
        if (!factory.IsActivated)
        {
            Hide(factory);
            Activate(factory);
            OverrideSettings(factory);
        }
        // Runs on every call, whether or not the factory was just activated.
        ResetViewSettings(factory);
    }

    private void Hide(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringPool.Get(-70376820));
            factory.Hide();
            transaction.Commit();
        }
    }

    private void ResetViewSettings(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringPool.Get(-70376776));
            factory.ResetViewSettings();
            transaction.Commit();
        }
    }

    private ISketchPlaneFactory GetOrCreateFactory(View view)
    {
        // A null stored for an unsupported view is not returned as a factory, so CreateFactory
        // runs again and stores null again.
        return FindFactory(view) ?? AddFactory(view);
    }

    private ISketchPlaneFactory AddFactory(View view)
    {
        ISketchPlaneFactory factory = CreateFactory(view);
        // The indexer overwrites an existing key, so re-adding a view id replaces its entry
        // instead of throwing.
        factories[view.Id] = factory;
        return factory;
    }

    private ISketchPlaneFactory FindFactory(View view)
    {
        if (!factories.ContainsKey(view.Id))
        {
            return null;
        }
        return factories[view.Id];
    }

    private void OverrideSettings(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringPool.Get(-70376871));
            factory.OverrideSettingsForWorkPlane();
            transaction.Commit();
        }
    }

    private void Activate(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringPool.Get(-70376871));
            factory.Activate();
            transaction.Commit();
        }
    }

    public void ResetAll()
    {
        foreach (ISketchPlaneFactory factory in factories.Values)
        {
            // Skips the null entries left by unsupported views.
            if (factory != null)
            {
                factory.Reset();
            }
        }
    }

    public void Subscribe(UIApplication application)
    {
        // C# events accept the same handler more than once, so two Subscribe calls make each view
        // switch run the handler twice until Unsubscribe removes one copy.
        application.ViewActivated += OnViewActivated;
    }

    public void Unsubscribe(UIApplication application)
    {
        application.ViewActivated -= OnViewActivated;
    }
}
