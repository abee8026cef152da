/*
 * Prepares the active graphical view for sketching through a per-view ISketchPlaneFactory, chosen
 * by view type and cached by view id. Refresh runs a one-time setup for each factory: it hides
 * elements, activates the factory and overrides work-plane settings in three separate
 * transactions. It then resets the factory's view settings on every call. Initialize must run
 * before Refresh or ResetAll, since it creates the cache. A ViewActivated handler, attached and
 * detached through the subscribe pair, clears the pick state and calls SendEscape whenever the
 * active view changes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using System.Collections.Generic;

sealed partial class SketchPlaneViewHandler : ViewConfigurator
{
    private readonly ISketchPlaneModel _sketchPlaneModel;
    private readonly IViewActivationWatcher _viewActivationWatcher;
    private UIDocument _uiDocume;
    private Document _doc;

    private Dictionary<ElementId, ISketchPlaneFactory> _sketchFactories;

    public SketchPlaneViewHandler(ISketchPlaneModel sketchPlaneModel, IViewActivationWatcher viewActivationWatcher)
    {
        _sketchPlaneModel = sketchPlaneModel;
        _viewActivationWatcher = viewActivationWatcher;
    }

    public void Initialize(UIApplication uiApplication)
    {
        SetRevit(uiApplication); 
        _sketchFactories = new Dictionary<ElementId, ISketchPlaneFactory>();
    }
    private void SetRevit(UIApplication uiApplication)
    {
        _uiDocume = uiApplication.ActiveUIDocument;
        _doc = uiApplication.ActiveUIDocument.Document;
    }

    private void ResetViewActivateHandle(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
    {
        _sketchPlaneModel.SetPickState(PickState.None);
        _viewActivationWatcher.SendEscape();
    }

    private ISketchPlaneFactory GetSketchPlaneFactory(View view)
    {
        // Only 3D views and plan views get a factory; any other view type yields null, and Refresh
        // then does nothing.
        return view is View3D view3D ? new ViewSketchPlaneFactory(view3D) :
            view is ViewPlan viewPlan ?
            new SketchPlaneFactory(viewPlan) : null;
    }

    public void Refresh()
    {
        ISketchPlaneFactory factory = GetOrAddSketchFactory(_uiDocume.ActiveGraphicalView);
        if (factory == null)
            return;

        // IsActivated gates the one-time setup, so revisiting a view only resets its view
        // settings.
        if (!factory.IsActivated)
        {
            HideViewElements(factory);
            ActivateSketchFactory(factory);
            IsToDo(factory);
        }

        ResetViewSettings(factory);

    }

    private void HideViewElements(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(ProjectLocaleString(LocaleString.View_Active));
            factory.Hide();
            transaction.Commit();
        }
    }

    private void ResetViewSettings(ISketchPlaneFactory factory)
    {
        using (Transaction hr = new Transaction(_doc))
        {
            hr.Start(string.Empty);
            factory.ResetViewSettings();
            hr.Commit();
        }
    }

    private ISketchPlaneFactory GetOrAddSketchFactory(View view)
    {
        // A view cached with a null factory counts as a miss, so the lookup runs again and stores
        // null again.
        ISketchPlaneFactory factory = GetSketchFactories(view) ?? AddToSketchFactories(view);
        return factory;
    }

    private ISketchPlaneFactory AddToSketchFactories(View view)
    {
        ISketchPlaneFactory factory = GetSketchPlaneFactory(view);
        // Indexer assignment overwrites any existing entry for this view id instead of throwing on
        // a duplicate key.
        _sketchFactories[view.Id] = factory;
        return factory;
    }

    private ISketchPlaneFactory GetSketchFactories(View view)
    {
        return !_sketchFactories.ContainsKey(view.Id) ? null : _sketchFactories[view.Id];
    }

    private void IsToDo(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(string.Empty);
            factory.OverrideSettingsForWorkPlane();
            transaction.Commit();
        }
    }

    private void ActivateSketchFactory(ISketchPlaneFactory factory)
    {
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(string.Empty);
            factory.Activate();
            transaction.Commit();
        }
    }

    public void ResetAll()
    {
        // Null entries from unsupported views are skipped, and the cache itself is kept, so
        // factories stay tied to their views.
        foreach (ISketchPlaneFactory factory in _sketchFactories.Values)
        {
            factory?.Reset();
        }
    }

    public void SubscribeViewActivated(UIApplication uiApplication)
    {
        // Each call adds another handler, so subscribing twice runs the reset twice per
        // activation; each subscription needs its own Unsubscribe call.
        uiApplication.ViewActivated += ResetViewActivateHandle;
    }

    public void UnsubscribeViewActivated(UIApplication uiApplication)
    {
        uiApplication.ViewActivated -= ResetViewActivateHandle;
    }
}
