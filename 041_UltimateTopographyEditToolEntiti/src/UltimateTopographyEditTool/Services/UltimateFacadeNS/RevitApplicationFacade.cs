/*
 * Runs a Revit topography editing session and the add-in's application-level setup around it.
 * ExternalAppActions does one-time registration when the application loads: updaters, messages,
 * the synchronisation and version managers, selection handlers and the zoom handler.
 * OnShutDownAppActions unregisters the updaters. Start first switches the updater groups for the
 * session, then SetIniState initialises every collaborator with the active document and stores the
 * UIApplication. It then resolves a topo element id and shows the window and main selection
 * provider. Restart reuses that stored UIApplication and re-enters the selection provider with
 * modes derived from the restart type. Both Start and Restart run FinalAction in a finally block
 * to tear the session down, and they roll back to the initial undo mark on error.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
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
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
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
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages;

namespace UltimateTopographyEditTool.Services.UltimateFacadeNS
{
    /// <summary>
    /// Holds each injected service in a readonly field. The only mutable state is _uiApp and
    /// _counter, which are shared between the Start, Restart and FinalAction calls.
    /// </summary>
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
        /// <summary>
        /// Init is called on this storage at the start of every session in SetIniState, after the
        /// selection hooks are registered.
        /// </summary>
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly IDirectContextVisualisator _directContextVisualisator;
        private readonly IIsogypsManager _isogypsManager;
        private readonly ITopoManager _topoManager;
        private readonly IScreenManager _screenManager;
        private readonly IJournalListener _journalListener;
        private readonly IZoomToFitManager _zoomToFitManager;
        private readonly ICommonBoundingBoxCalculator _commonBoundingBoxCalculator;

        /// <summary>
        /// Initialised first in ExternalAppActions, before any updater or message is registered.
        /// </summary>
        private readonly IMultiLangManager _multiLangManager;

        /// <summary>
        /// Assigned only in SetIniState during Start. Restart, FinalAction and the licence cancel
        /// in Start's error handler all read this field rather than a parameter, so Restart needs
        /// an earlier Start to have set it.
        /// </summary>
        private UIApplication _uiApp;
        /// <summary>
        /// Set to zero at the start of every Start call.
        /// </summary>
        private int _counter;

        /// <summary>
        /// Stores each dependency as given, with no null checks, so a missing service shows up only
        /// when the method that uses it runs.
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
            // Every field is assigned exactly once here, and none of them is reassigned later
            // because all are readonly.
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
        /// The order matters. The updater groups are switched first, then SetIniState stores the
        /// UIApplication and registers hooks that later steps depend on, then the topo id is
        /// resolved, and only then are the window and selection provider started. FinalAction runs
        /// whether these steps return normally or throw.
        /// </summary>
        public void Start(UIApplication uiapp)
        {
            try
            {
                // Reset once per Start. Restart does not touch it.
                _counter = 0;
                EnableDisableUpdatersForLaunch();
                SetIniState(uiapp);
                // GetTopo never returns null, so the selection provider receives either a real id
                // or InvalidElementId.
                var topoElementId = GetTopo(uiapp);
                StartViewAndSelectionProvider(uiapp, topoElementId);
            }
            catch (Exception e)
            {
                // Rolls the document back to the initial undo mark. EraseRedo is then called with
                // the document and the main transaction name from Common.Data. Restart's handler
                // does the first step but not the second.
                _undoRedoManager.UndoToInitialMark();
                _undoRedoManager.EraseRedo(uiapp.ActiveUIDocument.Document, Common.Data.GetMainTransactionName());
                // The exception message becomes the main instruction and the stack trace becomes
                // the content. Id "00" separates this dialog from Restart's error dialog, which
                // uses "10".
                new TaskDialog("Error")
                {
                    MainInstruction = e.Message,
                    MainContent = e.StackTrace,
                    Id = "00"
                }.Show();
                // Uses the _uiApp field rather than the uiapp parameter. If the exception occurred
                // before SetIniState assigned it in this call, the field still holds the previous
                // session's value, or null on the first call.
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
            finally
            {
                // Runs after both success and failure, so the teardown always matches the setup
                // done in SetIniState.
                FinalAction();
            }
        }

        /// <summary>
        /// Starts another selection pass in the session that Start created. It clears the
        /// selection, sets the restart type and modes in the shared current state, and calls the
        /// selection provider with null for both the application and the element id, whereas Start
        /// passes uiapp and the topo id.
        /// </summary>
        public void Restart(RestartType restartType)
        {
            try
            {
                EnableDisableUpdatersForLaunch();
                // An empty id list clears the current selection in the active document before the
                // provider restarts.
                _uiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
                _currentState.RestartType = restartType;
                // StartMode is always ByPoints on restart, while Start's SetIniState sets it to
                // None.
                _currentState.StartMode = StartMode.ByPoints;
                // For an unsupported restart type, GetMainMode throws after RestartType and
                // StartMode are already written. The catch below then undoes and shows dialog
                // "10".
                _currentState.MainMode = GetMainMode(restartType);
                _mainSelectionProvider.Start(null, null);
            }
            catch (Exception e)
            {
                // Unlike Start's handler, this one neither erases redo entries nor cancels the
                // licence.
                _undoRedoManager.UndoToInitialMark();
                new TaskDialog("Error")
                {
                    MainInstruction = e.Message,
                    MainContent = e.StackTrace,
                    Id = "10"
                }.Show();
            }
            finally
            {
                FinalAction();
            }
        }

        /// <summary>
        /// Used by Start and Restart to switch the updater groups for the session.
        /// </summary>
        private void EnableDisableUpdatersForLaunch()
        {
            // During a session the geometry group is off and the model-elements group is on.
            // FinalAction sets both back the other way, so these two calls and the matching pair
            // there must change together.
            _updatersManager.SetGroupEnable(UpdaterGroup.GeometryUpdaters, false);
            _updatersManager.SetGroupEnable(UpdaterGroup.ModelElementsUpdaters, true);
        }

        /// <summary>
        /// Maps a restart type to the main mode. For example, FinishCreation gives Redaction and
        /// ChangeLine gives AddingPoints. Any other value throws ArgumentOutOfRangeException, whose
        /// parameter name is the literal text "restartType config file".
        /// </summary>
        private MainMode GetMainMode(RestartType restartType)
        {
            switch (restartType)
            {
                case RestartType.FinishCreation:
                    return MainMode.Redaction;

                case RestartType.ChangeLine:
                    return MainMode.AddingPoints;

                default:
                    throw new ArgumentOutOfRangeException("restartType config file", restartType, null);
            }
        }

        /// <summary>
        /// Undoes the session setup from SetIniState and EnableDisableUpdatersForLaunch. It takes
        /// the UIApplication from _uiApp, so it depends on a Start having stored one.
        /// </summary>
        private void FinalAction()
        {
            // Releases the per-session hooks that SetIniState registered with RegisterHooks.
            _temporaryPointsSelectionManager.UnregisterHooks();
            _mainViewModelManager.CloseView();
            DisableKeyInterception();
            _sketchPlaneManager.DisableViewChangeHandler(_uiApp);
            _viewChangeManager.Disable(_uiApp);
            // Reverses EnableDisableUpdatersForLaunch by turning geometry updaters back on and
            // model-elements updaters off.
            _updatersManager.SetGroupEnable(UpdaterGroup.GeometryUpdaters, true);
            _updatersManager.SetGroupEnable(UpdaterGroup.ModelElementsUpdaters, false);
            _dialogBoxesSupressor.DisActivate();
            // Removes the temporary points added during the session, after the view is closed and
            // the dialog suppressor is deactivated.
            _topoPointsCollector.RemoveAllTemporaryPoints();
            _viewModelManager.Finish();
            // The visualisator is stopped here and its outline handler is detached on the next
            // line. The two steps are kept apart from the subscription made in SetIniState.
            _directContextVisualisator.Stop();

            // SetIniState adds this handler on every Start. Removing it here keeps at most one
            // subscription, so the outline is not recalculated several times per vertex change.
            _topoManager.VerticesChanged -= _directContextVisualisator.RecalculateOutline;
            _curveDrawerEditSketch.StopAfterFinish();

            // Stops only the per-session listening. The ActiveViewZoomToFit handler attached once
            // in ExternalAppActions stays subscribed.
            _journalListener.StopListening();
            // Unregister takes off the mouse and Tab handlers that RegisterHooks adds each session,
            // so they do not pile up; what Register sets up once in ExternalAppActions stays.
            _temporaryPointsSelectionManager.Unregister();
        }

        /// <summary>
        /// The window is created and shown before the selection provider starts with the chosen
        /// element id.
        /// </summary>
        private void StartViewAndSelectionProvider(UIApplication uiapp, ElementId topoElementId)
        {
            _revitWindow.CreateAndShow(uiapp);
            _mainSelectionProvider.Start(uiapp, topoElementId);
        }

        /// <summary>
        /// Copies the topo element's minimum point spacing into the shared tolerance object that
        /// other services read.
        /// </summary>
        private void SetTolerance(ITopoElement topoElement)
        {
            _projectTolerance.MinDistanceBetweenPoints = topoElement.GetMinDistanceBetweenPoints();
        }

        /// <summary>
        /// Asks the topo selector for an element id and maps a null result to InvalidElementId. For
        /// example, if nothing is chosen, the provider is started with InvalidElementId rather than
        /// null.
        /// </summary>
        private ElementId GetTopo(UIApplication uiapp)
        {
            var topoElementId = _topoSelector.GetElementId(uiapp);

            if (topoElementId == null)
            {
                topoElementId = ElementId.InvalidElementId;
            }

            return topoElementId;
        }

        /// <summary>
        /// Delegates the validity decision entirely to the initial topo checker.
        /// </summary>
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
        /// Runs once per application load rather than per session. The language manager is
        /// initialised before anything else, and the selection manager's Register call here sets up
        /// what the per-session Unregister leaves in place.
        /// </summary>
        public void ExternalAppActions(UIControlledApplication uiControlledApp)
        {
            _multiLangManager.Init();
            RegisterUpdaters(uiControlledApp);
            RegisterMessages();
            // Runs only when the registry manager reports a false status; see
            // RestoreDefaultAlarmSound.
            RestoreDefaultAlarmSound();
            RegisterAndSuspendWinScript();
            InitSynchronisationManager(uiControlledApp);
            InitVersionChecker(uiControlledApp);
            _screenManager.Init();
            _temporaryPointsSelectionManager.Register(uiControlledApp);
            // Subscribed once per application. No shown code removes this handler, and
            // FinalAction's StopListening leaves it attached.
            _journalListener.ActiveViewZoomToFit += _zoomToFitManager.SetDirectionsForZoomToFit;
        }

        private void InitVersionChecker(UIControlledApplication uiControlledApp)
        {
            _versionChecker.Init(uiControlledApp);
        }

        private void InitSynchronisationManager(UIControlledApplication uiControlledApplication)
        {
            _synchronisationManager.Init(uiControlledApplication);
        }

        /// <summary>
        /// Only disables key interception at application load. SetIniState enables it for each
        /// session and FinalAction disables it again.
        /// </summary>
        private void RegisterAndSuspendWinScript()
        {
            _keyInterception.Disable();
        }

        /// <summary>
        /// Initialises each message object once at application load, through Initialise or Init
        /// depending on the type, and registers the in-place cut manager's message.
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
        /// The line-measure updater is registered separately from the updater manager's set.
        /// UnregisterUpdaters removes both in the same order.
        /// </summary>
        private void RegisterUpdaters(UIControlledApplication uiControlledApplication)
        {
            _lineMeasureAddingUpdater.Register(uiControlledApplication);
            _updatersManager.RegisterAll(uiControlledApplication);
        }

        /// <summary>
        /// Shutdown only unregisters updaters. The hooks, synchronisation and version checker set
        /// up in ExternalAppActions are not torn down here.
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
        /// Stores the UIApplication and initialises every per-session collaborator against the
        /// active document. _uiApp is assigned near the top because the later Init calls that use
        /// it need it set.
        /// </summary>
        private void SetIniState(UIApplication uiApplication)
        {
            // Reading this static property and discarding the value runs EnvTextBox's static
            // initialisation before the view is created.
            _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            _uiApp = uiApplication;
            // Registers the per-session mouse and Tab handlers that FinalAction later removes with
            // Unregister.
            _temporaryPointsSelectionManager.RegisterHooks(uiApplication);

            _temporaryPointsStorage.Init();
            _temporaryGraphicImagesManager.Init();

            _unitsConverter.SetUnits(uiApplication.ActiveUIDocument.Document.GetUnits());
            _elevationTypeElementsManager.Init(uiApplication.ActiveUIDocument.Document);
            // Every session starts in AddingPoints with no start mode. Restart later overrides
            // both.
            _currentState.MainMode = MainMode.AddingPoints;
            _currentState.StartMode = StartMode.None;
            _pressKey.Init(uiApplication);
            // A fixed constant. MinLineLength, by contrast, takes the application's short-curve
            // tolerance from Revit.
            _projectTolerance.OutlineTolerance = 0.0254;
            _projectTolerance.MinLineLength = uiApplication.Application.ShortCurveTolerance;

            _curveDrawerEditSketch.Init(_uiApp);
            // The curve drawer receives delegates bound to this undo manager rather than the
            // manager itself. The seven delegates cover undo last, redo last, add to undo, current
            // position, rollback to position, and the possible undo and redo counts.
            _curveDrawerEditSketch.InitUndoRedoActions(_undoRedoManager.UndoLast, _undoRedoManager.RedoLast, _undoRedoManager.AddToUndo,
                _undoRedoManager.GetCurrentTransactionPosition, _undoRedoManager.RollbackToPosition, _undoRedoManager.GetPossibleUndoCount, _undoRedoManager.GetPossibleRedoCount);

            _viewSetter.Init();

            _viewModelManager.Init(uiApplication);
            _messagePoster.Init(uiApplication.ActiveUIDocument.Document);
            _hooksOrganiser.Init(uiApplication);
            _currentState.HighlightAction = HighlightAction.ShowSurface;
            _currentState.MainSelectionMode = MainSelectionMode.PickElement;
            _currentState.Document = uiApplication.ActiveUIDocument.Document;
            // A snapshot taken at session start. Views opened later are not included unless
            // something else updates this list.
            _currentState.ActiveViews = CollectActiveViews(uiApplication);
            _highlightElementFactory.Init(uiApplication.ActiveUIDocument.Document);
            _currentState.PickObjectCycleNumber = 0;
            // Enabled per session and disabled again by DisableKeyInterception in FinalAction.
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
            _currentState.FinishCreationType = FinishCreationType.ModelText;
            _cadSelector.Init(_uiApp);

            _cadElementsManager.Init(_uiApp);
            _importInstanceAnalyser.Init(_uiApp);

            // Started before the VerticesChanged subscription two lines below, so the handler has
            // a running visualisator to update.
            _directContextVisualisator.Start(_uiApp.ActiveUIDocument);
            _isogypsManager.Init(uiApplication.ActiveUIDocument.Document);
            // Paired with the removal in FinalAction. Each Start adds exactly one subscription.
            _topoManager.VerticesChanged += _directContextVisualisator.RecalculateOutline;

            _commonBoundingBoxCalculator.Init(_uiApp.ActiveUIDocument.Document);

            // Listening starts per session and is stopped in FinalAction. The zoom manager is
            // initialised with the active UI document afterwards.
            _journalListener.StartListening(_uiApp);
            _zoomToFitManager.Init(_uiApp.ActiveUIDocument);
        }

        /// <summary>
        /// Resolves each open UI view's id to its element and keeps only View instances. For
        /// example, with a plan and a 3D view open, both are returned. A null or non-View element
        /// fails the "is View" test and is dropped.
        /// </summary>
        private IList<View> CollectActiveViews(UIApplication uiApplication)
        {
            return uiApplication.ActiveUIDocument.GetOpenUIViews()
                .Select(s => s.ViewId)
                .Select(uiApplication.ActiveUIDocument.Document.GetElement)
                .Where(x => x is View)
                .Cast<View>()
                .ToList();
        }

        /// <summary>
        /// When the registry manager reports a true status, nothing changes. Otherwise the default
        /// alarm sound is set from the path the registry manager returns.
        /// </summary>
        private void RestoreDefaultAlarmSound()
        {
            if (_registryManager.GetStatus())
            {
                return;
            }

            string path = _registryManager.GetPath();
            _soundsManager.SetDefaultAlarmSound(path);
        }
    }
}
