/*
 * Tracks a sketch-plane helper for each view and runs it through a fixed workflow inside Revit
 * transactions. StartWorkflow captures the active document and starts an empty per-view cache.
 * Begin then finds or builds the helper for the active graphical view, activates it once, and
 * hides competing work-plane grids on every call. Complete resets every cached helper. Activate
 * and Deactivate attach and detach a view-switch handler that restores the default selection mode
 * and the preview.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

class SketchPlaneManager : IRampWorkflow
{
    private readonly IModeHolder _modeHolder;
    private readonly IPreviewController _previewController;
    private UIDocument _uiDocument;
    private Document _document;
    /// <summary>
    /// Keyed by view id. The value is null for views that are neither 3D nor plan, so those views
    /// are built once and then skipped on later lookups.
    /// </summary>
    private Dictionary<ElementId, ISketchPlaneFactory> _sketchPlaneFactoryDictionary;


    public SketchPlaneManager(IModeHolder modeHolder, IPreviewController previewController)
    {
        _modeHolder = modeHolder;
        _previewController = previewController;
    }

    /// <summary>
    /// Must run before Begin or Complete, which use the dictionary created here. Calling it again
    /// replaces the cache, so earlier helpers are no longer reached by Complete.
    /// </summary>
    public void StartWorkflow(UIApplication uiApplication)
    {
        SetActiveDocument(uiApplication);
        _sketchPlaneFactoryDictionary = new Dictionary<ElementId, ISketchPlaneFactory>();
    }

    private void SetActiveDocument(UIApplication uiApplication)
    {
        _uiDocument = uiApplication.ActiveUIDocument;
        _document = uiApplication.ActiveUIDocument.Document;
    }

    private void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
        _modeHolder.Mode = SelectionMode.Default;
        _previewController.ShowPreview();
    }

    /// <summary>
    /// Picks the helper by view type: a 3D view gets a View3DSketchPlaneFactory, a plan view gets a
    /// WorkPlaneActivator, and any other view gets null.
    /// </summary>
    private ISketchPlaneFactory GetSketchPlaneFactory(View view)
    {
        if (view is View3D view3D1)
        {
            return new View3DSketchPlaneFactory(view3D1);
        }

        if (view is not ViewPlan viewPlan1)
        {
            return null;
        }

        return new WorkPlaneActivator(viewPlan1);
    }

    public void Begin()
    {
        // The helper and its IsActivated flag stay in the cache, so coming back to a view reuses
        // the state it had before.
        var sketchPlaneFactory = GetSketchPlaneFromDictionary(_uiDocument.ActiveGraphicalView);
        if (sketchPlaneFactory == null)
        {
            return;
        }

        // On the first Begin for a view, the current work plane is hidden, then the new sketch
        // plane is activated, then the work-plane overrides are applied. Later calls go straight
        // to hiding the other grids.
        if (!sketchPlaneFactory.IsActivated)
        {
            HideWorkPlane(sketchPlaneFactory);
            SetSketchPlane(sketchPlaneFactory);
            DisplayWorkPlane(sketchPlaneFactory);
        }
        HideAnotherWorkingPlanes(sketchPlaneFactory);
    }

    /// <summary>
    /// Each of these wrappers opens, names and commits its own transaction, because the helper
    /// calls change the document and Revit only allows changes inside an open transaction.
    /// </summary>
    private void HideWorkPlane(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start("HideWorkPlane");
        sketchPlaneFactory.Hide();
        transaction.Commit();
    }

    private void HideAnotherWorkingPlanes(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start("HideAnotherWorkingPlanes");
        sketchPlaneFactory.ResetViewSettings();
        transaction.Commit();
    }

    private ISketchPlaneFactory GetSketchPlaneFromDictionary(View view)
    {
        // A cached null is a hit, so views without a factory are not added again.
        return _sketchPlaneFactoryDictionary.ContainsKey(view.Id) ? TryGetSketchPlaneFactoryFromDictionary(view) : AddSketchPlaneFactoryToDictionary(view);
    }

    private ISketchPlaneFactory AddSketchPlaneFactoryToDictionary(View view)
    {
        var sketchPlaneFactory = GetSketchPlaneFactory(view);
        _sketchPlaneFactoryDictionary.Add(view.Id, sketchPlaneFactory);
        return sketchPlaneFactory;
    }

    private ISketchPlaneFactory TryGetSketchPlaneFactoryFromDictionary(View view)
    {
        if (!_sketchPlaneFactoryDictionary.ContainsKey(view.Id))
        {
            return null;
        }
        return _sketchPlaneFactoryDictionary[view.Id];
    }

    private void DisplayWorkPlane(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start("SetSketchPlane");
        sketchPlaneFactory.OverrideSettingsForWorkPlane();
        transaction.Commit();
    }

    private void SetSketchPlane(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start("SetSketchPlane");
        sketchPlaneFactory.Activate();
        transaction.Commit();
    }

    /// <summary>
    /// Null entries stand for unsupported views and are skipped. The dictionary itself is kept
    /// after the resets.
    /// </summary>
    public void Complete()
    {
        foreach (var sketchPlaneFactory in _sketchPlaneFactoryDictionary.Values)
        {
            sketchPlaneFactory?.Reset();
        }
    }

    public void Activate(UIApplication uiApplication)
    {
        // On every view switch the handler sets the selection mode back to Default and shows the
        // preview again. Deactivate must be given the same application to detach it.
        uiApplication.ViewActivated += OnViewActivated;
    }

    public void Deactivate(UIApplication uiApplication)
    {
        uiApplication.ViewActivated -= OnViewActivated;
    }
}
