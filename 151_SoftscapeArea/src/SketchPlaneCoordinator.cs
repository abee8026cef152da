/*
 * Manages one sketch plane factory per view during a pick session. A factory is created lazily for
 * the active 3D or plan view and cached by view id. The first time it is used, it is hidden,
 * activated and given work-plane overrides, each step in its own committed transaction, and its
 * view settings are reset on every SetActive call. Initialize must run before SetActive or
 * ResetFactories, because it sets the documents and creates the dictionary. The view-activated
 * handler marks the shared pick state and sends Escape to break the current pick.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using SoftscapeArea.VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal sealed class SketchPlaneCoordinator : ViewChangeHandler
{
    #region Свойства и поля

    /// <summary>
    /// This pick state is shared with the picking code, which reads the status set in
    /// OnViewActivated.
    /// </summary>
    private readonly PickState _pickState;
    private readonly CommandBase _command;
    private UIDocument _uiDocument;
    private Document _document;

    // Словарь: ID вида - фабрика плоскостей ISketchPlaneFactory.
    private Dictionary<ElementId, ISketchPlaneFactory> _viewIdToFactory;

    #endregion

    #region Конструктор

    public SketchPlaneCoordinator(PickState pickState, CommandBase command)
    {
        _pickState = pickState;
        _command = command;
    }

    #endregion

    #region Initialize

    public void Initialize(UIApplication uiApplication)
    {
        SetDocuments(uiApplication);
        // Calling Initialize again replaces the dictionary, so factories from an earlier session
        // are dropped without being reset.
        _viewIdToFactory = new Dictionary<ElementId, ISketchPlaneFactory>();
    }

    private void SetDocuments(UIApplication uiApplication)
    {
        _uiDocument = uiApplication.ActiveUIDocument;
        _document = uiApplication.ActiveUIDocument.Document;
    }

    #endregion

    #region ResetFactories

    public void ResetFactories()
    {
        // Null entries, stored for unsupported views, are skipped.
        foreach (ISketchPlaneFactory sketchPlaneFactory in _viewIdToFactory.Values)
        {
            if (sketchPlaneFactory != null)
            {
                sketchPlaneFactory.Reset();
            }
        }
    }

    #endregion

    #region SetActive

    public void SetActive(bool onEveryActivate)
    {
        ISketchPlaneFactory sketchPlaneFactory =
            FindOrCreateSketchPlaneFactory(_uiDocument.ActiveGraphicalView);

        if (sketchPlaneFactory == null)
        {
            return;
        }

        // The hide, activate and override sequence runs only while the factory does not report
        // IsActivated. Later calls for the same view only reset the view settings.
        if (!sketchPlaneFactory.IsActivated)
        {
            // Hide runs before Activate, so whatever the factory showed earlier is cleared before
            // the plane is activated again.
            RollbackActions(sketchPlaneFactory);
            ActivateSketchPlane(sketchPlaneFactory, onEveryActivate);
            OverrideSettings(sketchPlaneFactory);
        }

        ResetViewSettings(sketchPlaneFactory);
    }

    private void RollbackActions(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start(ResourceStrings.RetrieveString(-1037880143));
        sketchPlaneFactory.Hide();
        transaction.Commit();
    }

    private void ResetViewSettings(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start(ResourceStrings.RetrieveString(-1037880155));
        sketchPlaneFactory.ResetViewSettings();
        transaction.Commit();
    }

    private ISketchPlaneFactory FindOrCreateSketchPlaneFactory(Autodesk.Revit.DB.View view)
    {
        // A cached null looks the same as a miss, so an unsupported view is checked again, and
        // null stored again, on each call.
        return FindSketchPlaneFactory(view) ?? CreateSketchPlaneFactory(view);
    }

    private ISketchPlaneFactory CreateSketchPlaneFactory(Autodesk.Revit.DB.View view)
    {
        ISketchPlaneFactory result = CreateSketchPlaneFactoryForView(view);
        // Assigning through the indexer overwrites any existing entry instead of throwing on a
        // duplicate key.
        _viewIdToFactory[view.Id] = result;
        return result;
    }

    private ISketchPlaneFactory FindSketchPlaneFactory(Autodesk.Revit.DB.View view)
    {
        return _viewIdToFactory.ContainsKey(view.Id)
            ? _viewIdToFactory[view.Id]
            : null;
    }

    private void OverrideSettings(ISketchPlaneFactory sketchPlaneFactory)
    {
        using Transaction transaction = new Transaction(_document);
        transaction.Start(ResourceStrings.RetrieveString(-1037880190));
        sketchPlaneFactory.OverrideSettingsForWorkPlane();
        transaction.Commit();
    }

    private void ActivateSketchPlane(ISketchPlaneFactory sketchPlaneFactory, bool onEveryActivate)
    {
        using Transaction transaction = new Transaction(_document);
        // Uses the same transaction name key as OverrideSettings.
        transaction.Start(ResourceStrings.RetrieveString(-1037880190));
        sketchPlaneFactory.Activate(onEveryActivate);
        transaction.Commit();
    }

    #endregion

    #region AttachViewEvents

    public void AttachViewEvents(UIApplication uiApplication)
    {
        uiApplication.ViewActivated += OnViewActivated;
    }

    #endregion

    #region DetachViewEvents

    public void DetachViewEvents(UIApplication uiApplication)
    {
        uiApplication.ViewActivated -= OnViewActivated;
    }

    #endregion

    #region Обработчики событий

    #region OnViewActivated

    private void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
        // The status is set before Escape is sent, so the code handling the cancelled pick can
        // tell a view switch from a completed pick.
        _pickState.SetStatus(PickStatus.ViewActivated);
        _command.SendEscape();
    }

    private ISketchPlaneFactory CreateSketchPlaneFactoryForView(Autodesk.Revit.DB.View view)
    {
        // 3D views are checked first, then plan views. Any other view type gets null, and
        // SetActive then does nothing.
        View3D view3D = view as View3D;

        if (view3D != null)
        {
            return new SketchPlaneController(view3D);
        }

        ViewPlan viewPlan = view as ViewPlan;

        if (viewPlan == null)
        {
            return null;
        }

        return new PlanSketchFactory(viewPlan);
    }

    #endregion

    #endregion
}
