/*
 * Wires dozens of injected services into the two lifetimes of a Revit add-in: the application
 * lifetime and one editing session. ExternalAppActions runs at application startup and registers
 * updaters, message handlers, synchronisation, version checking and a zoom-to-fit handler.
 * OnShutDownAppActions unregisters only the updaters. Start opens a session: it resolves a
 * topography element id, initialises every session service and the shared state in SetIniState,
 * then shows the window and starts the main selection provider. Restart re-enters that selection
 * provider with a new mode, using the stored _uiApp. Both Start and Restart end in FinalAction,
 * which dismantles session hooks and listeners and leaves the Main updater group on and PostMaster
 * off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialTopoCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.EditSketchNS;
using UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS;
using UltimateTopographyEditTool.Entities.LoggerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.ThinLinesManager;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;
using UltimateTopographyEditTool.Startup;
using RestartType = UltimateTopographyEditTool.Common.EnumsNS.RestartType;

namespace UltimateTopographyEditTool.Services.UltimateFacadeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal class RevitApplicationFacade : IRevitApplicationFacade
{
    private readonly ITopoSelector _topoSelector;
    private readonly IRevitWindow _revitWindow;
    private readonly IMainSelectionProvider _mainSelectionProvider;
    private readonly ICurrentState _currentState;
    private readonly IViewSetter _viewSetter;
    private readonly IPressKey _pressKey;
    private readonly IProjectTolerance _projectTolerance;
    private readonly IViewModelManager _viewModelManager;
    private readonly IUnitsConverter _unitsConverter;
    private readonly IMessagePoster _messagePoster;
    private readonly IHooksOrganiser _hooksOrganiser;
    private readonly ILineMeasureAddingUpdater _lineMeasureAddingUpdater;
    private readonly IHighlightElementFactory _highlightElementFactory;
    private readonly IPointsOutsideTheBoundaryMessage _pointsOutsideTheBoundaryMessage;
    private readonly IRegistryManager _registryManager;
    private readonly ISoundsManager _soundsManager;
    private readonly IThinLinesManager _thinLinesManager;
    private readonly IKeyInterception _keyInterception;
    private readonly ISketchPlaneManager _sketchPlaneManager;
    private readonly IInitialTopoChecker _topoChecker;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IElevationTypeElementsManager _elevationTypeElementsManager;
    private readonly IEditSketchEvent _editSketchEvent;
    private readonly IEditSketchReturnEvent _editSketchReturnEvent;
    private readonly IUpdatersManager _updatersManager;
    private readonly IMessageAttemptToModifyToposolidSketch _messageAttemptToModifyToposolidSketch;
    private readonly IReferenceSurfaceManager _referenceSurfaceManager;
    private readonly IPropertiesManager _propertiesManager;
    private readonly IEditTypePostMaster _editTypePostMaster;
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly IAfterNewCreationReturnEvent _afterNewCreationReturnEvent;
    private readonly ISynchronisationManager _synchronisationManager;
    private readonly INoPointsInReferenceSurfaceMessage _noPointsInReferenceSurfaceMessage;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IDialogBoxesSupressor _dialogBoxesSupressor;
    private readonly ICanNotRebuildOpeningsMessage _canNotRebuildOpeningsMessage;
    private readonly ILogger _logger;
    private readonly ISurfaceFromEdgeCollector _surfaceFromEdgeCollector;
    private readonly IFacesAdderSelectionProvider _facesAdderSelectionProvider;
    private readonly ISpltLinesIntersectMessage _spltLinesIntersectMessage;
    private readonly ICreasesWillBeDeletedMessage _creasesWillBeDeletedMessage;
    private readonly IVersionChecker _versionChecker;
    private readonly IExtrapolatePointsMessage _extrapolatePointsMessage;
    private readonly INotValidSketchCurvesMessage _notValidSketchCurvesMessage;
    private readonly ICadSelector _cadSelector;
    private readonly IShortcutManager _shortcutManager;
    private readonly IInPlaceCutManager _inPlaceCutManager;
    private readonly IPublicPointsAlignerMessage _publicPointsAlignerMessage;
    private readonly ICadElementsManager _cadElementsManager;
    private readonly IImportInstanceAnalyser _importInstanceAnalyser;
    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    private readonly ITemporaryGraphicImagesManager _temporaryGraphicImagesManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private readonly IDirectContextVisualisator _directContextVisualisator;
    private readonly IIsogypsManager _isogypsManager;
    private readonly ITopoManager _topoManager;
    private readonly IScreenManager _screenManager;
    private readonly IJournalListener _journalListener;
    private readonly IZoomToFitManager _zoomToFitManager;
    private readonly ICommonBoundingBoxCalculator _commonBoundingBoxCalculator;
    private readonly IMultiLangManager _multiLangManager;
    private UIApplication _uiApp;
    private int _counter;

    /// <summary>
    /// Only stores each collaborator; no service is called here. Every use waits for
    /// ExternalAppActions, Start or Restart.
    /// </summary>
    public RevitApplicationFacade(
        ITopoSelector topoSelector,
        IRevitWindow revitWindow,
        IMainSelectionProvider mainSelectionProvider,
        ICurrentState currentState,
        IViewSetter viewSetter,
        IPressKey pressKey,
        IProjectTolerance projectTolerance,
        IViewModelManager viewModelManager,
        IUnitsConverter unitsConverter,
        IMessagePoster messagePoster,
        IHooksOrganiser hooksOrganiser,
        ILineMeasureAddingUpdater lineMeasureAddingUpdater,
        IHighlightElementFactory highlightElementFactory,
        IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage,
        IRegistryManager registryManager,
        ISoundsManager soundsManager,
        IThinLinesManager thinLinesManager,
        IKeyInterception keyInterception,
        ISketchPlaneManager sketchPlaneManager,
        IInitialTopoChecker topoChecker,
        IViewChangeManager viewChangeManager,
        IElevationTypeElementsManager elevationTypeElementsManager,
        IEditSketchEvent editSketchEvent,
        IEditSketchReturnEvent editSketchReturnEvent,
        IUpdatersManager updatersManager,
        IMessageAttemptToModifyToposolidSketch messageAttemptToModifyToposolidSketch,
        IReferenceSurfaceManager referenceSurfaceManager,
        IPropertiesManager propertiesManager,
        IEditTypePostMaster editTypePostMaster,
        IMainViewModelManager mainViewModelManager,
        IAfterNewCreationReturnEvent afterNewCreationReturnEvent,
        ISynchronisationManager synchronisationManager,
        INoPointsInReferenceSurfaceMessage noPointsInReferenceSurfaceMessage,
        IUndoRedoManager undoRedoManager,
        IDialogBoxesSupressor dialogBoxesSupressor,
        ICanNotRebuildOpeningsMessage canNotRebuildOpeningsMessage,
        ILogger logger,
        ISurfaceFromEdgeCollector surfaceFromEdgeCollector,
        IFacesAdderSelectionProvider facesAdderSelectionProvider,
        ISpltLinesIntersectMessage spltLinesIntersectMessage,
        ICreasesWillBeDeletedMessage creasesWillBeDeletedMessage,
        IVersionChecker versionChecker,
        IExtrapolatePointsMessage extrapolatePointsMessage,
        INotValidSketchCurvesMessage notValidSketchCurvesMessage,
        ICadSelector cadSelector,
        IShortcutManager shortcutManager,
        IInPlaceCutManager inPlaceCutManager,
        IPublicPointsAlignerMessage publicPointsAlignerMessage,
        ICadElementsManager cadElementsManager,
        IImportInstanceAnalyser importInstanceAnalyser,
        IMultiLangManager multiLangManager,
        ICurveDrawerEditSketch curveDrawerEditSketch,
        ITemporaryGraphicImagesManager temporaryGraphicImagesManager,
        ITopoPointsCollector topoPointsCollector,
        ITemporaryPointsStorage temporaryPointsStorage,
        ITemporaryPointsSelectionManager temporaryPointsSelectionManager,
        IDirectContextVisualisator directContextVisualisator,
        IIsogypsManager isogypsManager,
        ITopoManager topoManager,
        IScreenManager screenManager,
        IJournalListener journalListener,
        IZoomToFitManager zoomToFitManager,
        ICommonBoundingBoxCalculator commonBoundingBoxCalculator)
    {
        _topoSelector = topoSelector;
        _revitWindow = revitWindow;
        _mainSelectionProvider = mainSelectionProvider;
        _currentState = currentState;
        _viewSetter = viewSetter;
        _pressKey = pressKey;
        _projectTolerance = projectTolerance;
        _viewModelManager = viewModelManager;
        _unitsConverter = unitsConverter;
        _messagePoster = messagePoster;
        _hooksOrganiser = hooksOrganiser;
        _lineMeasureAddingUpdater = lineMeasureAddingUpdater;
        _highlightElementFactory = highlightElementFactory;
        _pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        _registryManager = registryManager;
        _soundsManager = soundsManager;
        _thinLinesManager = thinLinesManager;
        _keyInterception = keyInterception;
        _sketchPlaneManager = sketchPlaneManager;
        _topoChecker = topoChecker;
        _viewChangeManager = viewChangeManager;
        _elevationTypeElementsManager = elevationTypeElementsManager;
        _editSketchEvent = editSketchEvent;
        _editSketchReturnEvent = editSketchReturnEvent;
        _updatersManager = updatersManager;
        _messageAttemptToModifyToposolidSketch = messageAttemptToModifyToposolidSketch;
        _referenceSurfaceManager = referenceSurfaceManager;
        _propertiesManager = propertiesManager;
        _editTypePostMaster = editTypePostMaster;
        _mainViewModelManager = mainViewModelManager;
        _afterNewCreationReturnEvent = afterNewCreationReturnEvent;
        _synchronisationManager = synchronisationManager;
        _noPointsInReferenceSurfaceMessage = noPointsInReferenceSurfaceMessage;
        _undoRedoManager = undoRedoManager;
        _dialogBoxesSupressor = dialogBoxesSupressor;
        _canNotRebuildOpeningsMessage = canNotRebuildOpeningsMessage;
        _logger = logger;
        _surfaceFromEdgeCollector = surfaceFromEdgeCollector;
        _facesAdderSelectionProvider = facesAdderSelectionProvider;
        _spltLinesIntersectMessage = spltLinesIntersectMessage;
        _creasesWillBeDeletedMessage = creasesWillBeDeletedMessage;
        _versionChecker = versionChecker;
        _extrapolatePointsMessage = extrapolatePointsMessage;
        _notValidSketchCurvesMessage = notValidSketchCurvesMessage;
        _cadSelector = cadSelector;
        _shortcutManager = shortcutManager;
        _inPlaceCutManager = inPlaceCutManager;
        _publicPointsAlignerMessage = publicPointsAlignerMessage;
        _cadElementsManager = cadElementsManager;
        _importInstanceAnalyser = importInstanceAnalyser;
        _multiLangManager = multiLangManager;
        _curveDrawerEditSketch = curveDrawerEditSketch;
        _temporaryGraphicImagesManager = temporaryGraphicImagesManager;
        _topoPointsCollector = topoPointsCollector;
        _temporaryPointsStorage = temporaryPointsStorage;
        _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
        _directContextVisualisator = directContextVisualisator;
        _isogypsManager = isogypsManager;
        _topoManager = topoManager;
        _screenManager = screenManager;
        _journalListener = journalListener;
        _zoomToFitManager = zoomToFitManager;
        _commonBoundingBoxCalculator = commonBoundingBoxCalculator;
    }

    /// <summary>
    /// Runs one editing session and always finishes with FinalAction. FinalAction runs as soon as
    /// StartViewAndSelectionProvider returns, so everything it tears down lives only as long as
    /// that call. On any exception the document is rolled back, an error dialog is shown and the
    /// licence is cancelled before the same teardown runs.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
    public void Start(UIApplication uiapp)
    {
        try
        {
            _counter = 1;
            // Never null afterwards: a null id from the selector becomes InvalidElementId, and
            // that is what reaches the selection provider.
            var topoId = GetTopo(uiapp);
            // The session's state, hooks and _uiApp are set before the window and the selection
            // provider, which runs the session, start.
            SetIniState(uiapp);
            StartViewAndSelectionProvider(uiapp, topoId);
        }
        catch (Exception e)
        {
            // Rolls the document back to the undo manager's initial mark. The redo entries under
            // the main transaction name are then erased, so the rolled-back steps cannot be
            // reapplied from the document.
            _undoRedoManager.UndoToInitialMark();
            _undoRedoManager.EraseRedo((uiapp.ActiveUIDocument.Document), Data.GetMainTransactionName());
            // The title comes from the localised resources, the exception message is the main
            // instruction and the stack trace is the body. The Id string is passed as it stands.
            var errorReport = new TaskDialog(TextResourceExtractor.GetString(Languages.ReportAboutError))
            {
                MainInstruction = e.Message, MainContent = e.StackTrace, Id = "0xDGdAsd"
            };
            errorReport.Show();
            // Reads the stored _uiApp rather than the uiapp argument. It therefore depends on
            // SetIniState having assigned it in this or an earlier session.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, System.Reflection.Assembly
                .GetExecutingAssembly().Location);
        }
        finally
        {
            FinalAction();
        }
    }

    /// <summary>
    /// Re-enters the session without selecting a topography or rerunning SetIniState, so it relies
    /// on _uiApp and the services set up by an earlier Start. On failure it rolls back to the
    /// initial mark and shows a dialog, but unlike Start it erases no redo entries and cancels no
    /// licence.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
    public void Restart(RestartType restartType)
    {
        try
        {
            EnableDisableUpdatersForLaunch();
            // Empties the document selection, so elements picked before the restart are not handed
            // to the selection provider.
            _uiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
            _currentState.RestartType = restartType;
            _currentState.StartMode = StartMode.PointsSelectorStartMode;
            // Example: EditSketchPostMaster gives PostMasterMode. Any type not mapped in
            // GetMainMode throws here, after the selection was already cleared; the catch below
            // then rolls the document back.
            _currentState.MainMode = GetMainMode(restartType);
            // Both arguments are null. Unlike Start, no application or element id is passed, so
            // the provider works from what _currentState and the services already hold.
            _mainSelectionProvider.Start(null, null);
        }
        catch (Exception e)
        {
            _undoRedoManager.UndoToInitialMark();
            var errorReport = new TaskDialog(TextResourceExtractor.GetString(Languages.ReportAboutError))
            {
                MainInstruction = e.Message, MainContent = e.StackTrace, Id = "0xDGsdf"
            };
            errorReport.Show();
        }
        finally
        {
            FinalAction();
        }
    }

    /// <summary>
    /// Sets the updater groups to the same pair FinalAction ends with: Main on, PostMaster off.
    /// </summary>
    private void EnableDisableUpdatersForLaunch()
    {
        _updatersManager.SetGroupEnable(UpdaterGroup.Main, true);
        _updatersManager.SetGroupEnable(UpdaterGroup.PostMaster, false);
    }

    /// <summary>
    /// ReEditTopoMassInstance maps to EditMainMode and EditSketchPostMaster maps to PostMasterMode.
    /// Every other value throws ArgumentOutOfRangeException, which Restart's catch handles.
    /// </summary>
    private MainMode GetMainMode(RestartType restartType) =>
        restartType switch
        {
            RestartType.ReEditTopoMassInstance => MainMode.EditMainMode,
            RestartType.EditSketchPostMaster => MainMode.PostMasterMode,
            _ => throw new ArgumentOutOfRangeException(nameof(restartType), restartType, null)
        };

    /// <summary>
    /// Runs after every Start and Restart, on success and on failure alike. The updater groups flip
    /// twice. PostMaster is on and Main is off while the view-change handler, key interception,
    /// visualisation, sketch-plane handler, curve drawer and view are shut down. Then Main is
    /// switched back on and PostMaster off before the view model finishes.
    /// </summary>
    private void FinalAction()
    {
        // Undoes the RegisterHooks call made in SetIniState. Unregister further down is a separate
        // call from this one.
        _temporaryPointsSelectionManager.UnregisterHooks();
        // Pairs with StartListening in SetIniState. The ActiveViewZoomToFit subscription made in
        // ExternalAppActions is not touched here.
        _journalListener.StopListening();
        _dialogBoxesSupressor.DisActivate();
        _updatersManager.SetGroupEnable(UpdaterGroup.PostMaster, true);
        _updatersManager.SetGroupEnable(UpdaterGroup.Main, false);
        _viewChangeManager.Disable(_uiApp);
        DisableKeyInterception();
        _directContextVisualisator.Stop();
        _sketchPlaneManager.DisableViewChangeHandler(_uiApp);
        _curveDrawerEditSketch.StopAfterFinish();
        _mainViewModelManager.CloseView();
        _temporaryPointsSelectionManager.Unregister();
        _updatersManager.SetGroupEnable(UpdaterGroup.Main, true);
        _updatersManager.SetGroupEnable(UpdaterGroup.PostMaster, false);
        _viewModelManager.Finish();
        // Removes the handler that SetIniState adds on every Start. Without this line, each new
        // session would add one more subscription, and RecalculateOutline would run once per past
        // session on every vertex change.
        _topoManager.VerticesChanged -= _directContextVisualisator.RecalculateOutline;
        // Clears the temporary points the collector holds, so the next session starts without
        // them.
        _topoPointsCollector.RemoveAllTemporaryPoints();
    }

    /// <summary>
    /// The window is created and shown before the selection provider starts, so the provider starts
    /// with the window already open.
    /// </summary>
    private void StartViewAndSelectionProvider(UIApplication uiapp, ElementId topoElementId)
    {
        _revitWindow.CreateAndShow(uiapp);
        _mainSelectionProvider.Start(uiapp, topoElementId);
    }

    private void SetTolerance(ITopoElement topoElement)
    {
        _projectTolerance.MinDistanceBetweenPoints = topoElement.GetMinDistanceBetweenPoints();
    }

    /// <summary>
    /// Maps a null from the selector to InvalidElementId, so the caller always gets a non-null
    /// ElementId, even when no element was found.
    /// </summary>
    private ElementId GetTopo(UIApplication uiapp)
    {
        var elementId = _topoSelector.GetElementId(uiapp);
        if (elementId == null) elementId = ElementId.InvalidElementId;
        return elementId;
    }

    private bool CheckTopo(ITopoElement topo)
    {
        return _topoChecker.IsValid(topo);
    }

    private void DisableKeyInterception()
    {
        _keyInterception.Disable();
    }

    private void ReturnThinLinesState()
    {
        _thinLinesManager.Restore();
    }

    /// <summary>
    /// Application-level setup, distinct from SetIniState, which runs per session. The
    /// multilanguage manager is initialised before anything else. The zoom-to-fit subscription at
    /// the end is never removed in this class, so a second call would subscribe the handler twice.
    /// </summary>
    public void ExternalAppActions(UIControlledApplication uiControlledApp)
    {
        _multiLangManager.Init();
        RegisterUpdaters(uiControlledApp);
        RegisterMessages();
        RestoreDefaultAlarmSound();
        RegisterAndSuspendWinScript();
        InitSynchronisationManager(uiControlledApp);
        InitVersionChecker(uiControlledApp);
        _screenManager.Init();
        
        // Registers the temporary points selection manager with the controlled application. Its
        // per-session hooks are registered separately in SetIniState through RegisterHooks.
        _temporaryPointsSelectionManager.Register(uiControlledApp);
        _journalListener.ActiveViewZoomToFit += _zoomToFitManager.SetDirectionsForZoomToFit;
    }

    private void InitVersionChecker(UIControlledApplication uiControlledApp) =>
        _versionChecker.Init(uiControlledApp);

    private void InitSynchronisationManager(UIControlledApplication uiControlledApplication) =>
        _synchronisationManager.Init(uiControlledApplication);

    /// <summary>
    /// Only disables key interception, so interception is off at application start. SetIniState
    /// enables it for each session and FinalAction disables it again.
    /// </summary>
    private void RegisterAndSuspendWinScript() => _keyInterception.Disable();

    /// <summary>
    /// Each message component is initialised once per application. The in-place cut manager
    /// registers its message here as well.
    /// </summary>
    private void RegisterMessages()
    {
        _pointsOutsideTheBoundaryMessage.Initialise();
        _messageAttemptToModifyToposolidSketch.Initialise();
        _noPointsInReferenceSurfaceMessage.Init();
        _canNotRebuildOpeningsMessage.Init();
        _spltLinesIntersectMessage.Init();
        _creasesWillBeDeletedMessage.Init();
        _extrapolatePointsMessage.Initialise();
        _notValidSketchCurvesMessage.Init();
        _inPlaceCutManager.RegisterMessage();
    }

    /// <summary>
    /// The line-measure updater is registered on its own, next to the updaters manager's set.
    /// UnregisterUpdaters undoes both in the same order.
    /// </summary>
    private void RegisterUpdaters(UIControlledApplication uiControlledApplication)
    {
        _lineMeasureAddingUpdater.Register(uiControlledApplication);
        _updatersManager.RegisterAll(uiControlledApplication);
    }

    /// <summary>
    /// Only updater registrations are undone at shutdown. The other registrations from
    /// ExternalAppActions stay as they are.
    /// </summary>
    public void OnShutDownAppActions(UIControlledApplication uiControlledApp)
    {
        UnregisterUpdaters();
    }

    private void UnregisterUpdaters()
    {
        _lineMeasureAddingUpdater.UnRegister();
        _updatersManager.UnregisterAll();
    }

    /// <summary>
    /// Prepares one session; order matters. _uiApp is assigned first because later calls in this
    /// method read the field. Document-bound services receive the active document, and
    /// _currentState gets its defaults: EditMainMode, PointsSelectorStartMode, NoHighlight,
    /// ModifyPoints, FinishFloor and a pick cycle of 1. Restart later overrides MainMode.
    /// </summary>
    private void SetIniState(UIApplication uiApplication)
    {
        var unit = EnvironmentTextBox.EnvTextBox.UnitTypeProperty; // do not remove!

        _uiApp = uiApplication;
        _temporaryPointsSelectionManager.RegisterHooks(uiApplication);
        _temporaryPointsStorage.Init();
        _temporaryGraphicImagesManager.Init();
        _unitsConverter.SetUnits(uiApplication.ActiveUIDocument.Document.GetUnits());
        _elevationTypeElementsManager.Init(uiApplication.ActiveUIDocument.Document);
        _currentState.MainMode = MainMode.EditMainMode;
        _currentState.StartMode = StartMode.PointsSelectorStartMode;
        _pressKey.Init(uiApplication);
        // A fixed outline tolerance. MinLineLength, by contrast, follows the application's
        // ShortCurveTolerance, so it tracks Revit's own short-curve limit.
        _projectTolerance.OutlineTolerance = 0.0001;
        _projectTolerance.MinLineLength = uiApplication.Application.ShortCurveTolerance;
        _curveDrawerEditSketch.Init(_uiApp);
        // Hands the undo manager's operations to the curve drawer as delegates. The drawer can
        // then undo, redo, record and roll back through the same undo history the facade uses on
        // failure.
        _curveDrawerEditSketch.InitUndoRedoActions(
            _undoRedoManager.UndoLast,
            _undoRedoManager.RedoLast,
            _undoRedoManager.AddToUndo,
            _undoRedoManager.GetCurrentTransactionPosition,
            _undoRedoManager.RollbackToPosition,
            _undoRedoManager.GetPossibleUndoCount,
            _undoRedoManager.GetPossibleRedoCount);
        _viewSetter.Init();
        _viewModelManager.Init(uiApplication);
        _messagePoster.Init(uiApplication.ActiveUIDocument.Document);
        _hooksOrganiser.Init(uiApplication);
        _currentState.HighlightAction = HighlightAction.NoHighlight;
        _currentState.MainSelectionMode = MainSelectionMode.ModifyPoints;
        _currentState.Document = uiApplication.ActiveUIDocument.Document;
        // Stored once per session. Views opened later are not added by this call.
        _currentState.ActiveViews = CollectActiveViews(uiApplication);
        _highlightElementFactory.Init(uiApplication.ActiveUIDocument.Document);
        _currentState.PickObjectCycleNumber = 1;
        // Key interception stays enabled until FinalAction disables it.
        _keyInterception.Enable();
        _sketchPlaneManager.EnableViewChangeHandler(uiApplication);
        _viewChangeManager.Init(uiApplication);
        _editSketchEvent.Init();
        _editSketchReturnEvent.Init();
        _referenceSurfaceManager.Init(uiApplication.ActiveUIDocument.Document);
        _propertiesManager.Init(uiApplication);
        _editTypePostMaster.Init(uiApplication);
        _afterNewCreationReturnEvent.Init();
        _dialogBoxesSupressor.Init(_uiApp);
        _logger.Init();
        _surfaceFromEdgeCollector.Init(uiApplication.ActiveUIDocument.Document);
        _facesAdderSelectionProvider.Init(uiApplication.ActiveUIDocument.Document);
        _currentState.FinishCreationType = FinishCreationType.FinishFloor;
        _cadSelector.Init(_uiApp);
        _cadElementsManager.Init(_uiApp);
        _importInstanceAnalyser.Init(_uiApp);
        // The visualisator is started for the active UI document before the vertex-change
        // subscription below points at it. FinalAction stops it and removes that subscription.
        _directContextVisualisator.Start(_uiApp.ActiveUIDocument);
        _isogypsManager.Init(uiApplication.ActiveUIDocument.Document);
        _topoManager.VerticesChanged += _directContextVisualisator.RecalculateOutline;
        _commonBoundingBoxCalculator.Init(_uiApp.ActiveUIDocument.Document);
        // Listening starts near the end of setup. FinalAction stops it.
        _journalListener.StartListening(_uiApp);
        _zoomToFitManager.Init(_uiApp.ActiveUIDocument);
    }

    /// <summary>
    /// Resolves every open UI view's id to its element and keeps only View instances. A null from
    /// GetElement fails the `is View` test, so unresolved ids are dropped. Example: three open view
    /// windows whose ids all resolve to views give a list of three.
    /// </summary>
    private IList<View> CollectActiveViews(UIApplication uiApplication) =>
        uiApplication.ActiveUIDocument.GetOpenUIViews()
            .Select(s => s.ViewId)
            .Select(uiApplication.ActiveUIDocument.Document.GetElement)
            .Where(x => x is View)
            .Cast<View>()
            .ToList();

    /// <summary>
    /// When the registry manager's status is true nothing happens. Otherwise the path it returns is
    /// passed to the sounds manager as the default alarm sound.
    /// </summary>
    private void RestoreDefaultAlarmSound()
    {
        if (_registryManager.GetStatus()) return;
        var wavPath = _registryManager.GetPath();
        _soundsManager.SetDefaultAlarmSound(wavPath);
    }
}
