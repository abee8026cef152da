/*
 * Runs the point-selection mode of a Revit topography editor. Start takes the active UI
 * application and document, resets the shared state and registers hooks. It then runs an outer
 * loop that dispatches on the shared PostAction to editing commands such as move, copy, undo,
 * redo, delete, elevation changes and alignment. When PostAction is None, the outer loop opens a
 * transaction in which an inner loop handles rectangle and single-object picking, prehighlight
 * cycling and connected-point queries; that transaction is always rolled back. Most handlers set
 * PostAction back to None so the next pass returns to plain selection, and after each pass the
 * view model is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;

using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.LoggerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByArrowDirectionDefinerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// Holds the Revit handles taken in Start together with the injected collaborators. The handles
    /// stay null until SetIniState runs, so every private method assumes Start has already been
    /// entered.
    /// </summary>
    internal class PointsSelector : IPointsSelector
    {
        /// <summary>
        /// Multiplies the direction vector returned for an arrow key. With a unit direction, one
        /// press shifts the highlighted elements by 1.0 in Revit internal length units.
        /// </summary>
        private const double MoveDist = 1.0;
        #region Fields

        /// <summary>
        /// Set in InitiateVariables from the active UI document; StartPickRectangularSelection uses
        /// it for rectangle picking.
        /// </summary>
        private Selection?                               _selection;
        private Document?                                _doc;
        private UIApplication?                           _uiApp;
        private UIDocument?                              _uidoc;
        /// <summary>
        /// Three-step state that keeps a connected-points trajectory visible for one extra loop
        /// pass before it is cleared. See ProccedGetConnectionPointsTraectory for the sequence.
        /// </summary>
        private GetConnectedPointsTraectoryAction        _getConnectedPointsTraectoryAction;
        /// <summary>
        /// Assigned only when a pick returns exactly one crease. CheckCurrent compares against it.
        /// </summary>
        private Reference?                               _lastReference;
        /// <summary>
        /// Read on every loop pass. Some PostAction values in the dispatch, such as the
        /// CustomCommand cases and MoveByArrow, are never assigned in this class, so they must come
        /// from other code sharing this state.
        /// </summary>
        private readonly ICurrentState                   _currentState;
        private readonly ISoundsManager                  _soundsManager;
        private readonly IClickSimulator                 _clickSimulator;
        private readonly IFiltersFactory                 _filtersFactory;
        private readonly ITopoManager                    _topoManager;
        private readonly IBoundingBoxIntersector         _solidIntersector;
        private readonly IViewModelManager               _viewModelManager;
        private readonly IHooksOrganiser                 _hooksOrganiser;
        private readonly IMoveByArrowDirectionDefiner    _moveByArrowDirectionDefiner;
        private readonly IViewSetter                     _viewSetter;
        private readonly IMainViewModelManager           _mainViewModelManager;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly IPathAnalyser                   _pathAnalyser;
        private readonly IPointsMover                    _pointsMover;
        private readonly IGetConnectedPointSelectionProvider      _getConnectedPointSelectionProvider;
        private readonly IGetConnectedPointsPointsManager _getConnectedPointsPointsManager;
        private readonly IUndoRedoManager                _undoRedoManager;
        private readonly ISpecifySurfaceRegionManager    _surfaceRegionManager;
        private readonly IPointsAlignManager                _pointsAligner;
        private readonly IViewChangeManager              _viewChangeManager;
        private readonly ILogger                         _logger;
        private readonly ICreaseManager                  _creaseManager;
        private readonly ITopoPointsCollector            _topoPointsCollector;
        private readonly IFilterWindow                   _filterWindow;
        /// <summary>
        /// Tracks and cycles the prehighlight sets used by PrehighlightNextSet, CheckCurrent and
        /// UnhighlightPreviousSet.
        /// </summary>
        private readonly ISelectionManager               _prehighlightSelectionManager;
        private readonly IPreselectionSetManager         _preselectionSetManager;
        private readonly ISplitLinesInterpolator         _splitLinesInterpolator;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly ITemporaryPointsStorage         _temporaryPointsStorage;
        private readonly IHighlightActionManager         _highlightActionManager;
        private readonly IViewNavigator                  _viewNavigator;
        private readonly IMoveByMouseProvider            _moveByMouseProvider;
        private readonly ISketchPlaneManager             _sketchPlaneManager;
        private readonly IZoomToFitManager               _zoomToFitManager;
        private readonly IJournalListener                _journalListener;
        #endregion

        /// <summary>
        /// Only stores the dependencies and touches no Revit object, so an instance does nothing
        /// useful until Start supplies the UIApplication.
        /// </summary>
        public PointsSelector(ICurrentState currentState, 
            ISoundsManager soundsManager, 
            IClickSimulator clickSimulator,
            IFiltersFactory filtersFactory, 
            ITopoManager topoManager, 
            IBoundingBoxIntersector solidIntersector,
            IViewModelManager viewModelManager, 
            IHooksOrganiser hooksOrganiser, 
            IMoveByArrowDirectionDefiner moveByArrowDirectionDefiner,
            IViewSetter viewSetter, 
            IMainViewModelManager mainViewModelManager,
            IHighlightedTopoElementsManager highlightedTopoElementsManager, 
            IPathAnalyser pathAnalyser, 
            IPointsMover pointsMover,
            IGetConnectedPointSelectionProvider  getConnectedPointSelectionProvider, 
            IGetConnectedPointsPointsManager getConnectedPointsPointsManager,
            IUndoRedoManager undoRedoManager, 
            ISpecifySurfaceRegionManager surfaceRegionManager, 
            IPointsAlignManager pointsAligner, 
            IViewChangeManager viewChangeManager, 
            ILogger logger,
            ICreaseManager creaseManager, 
            ITopoPointsCollector topoPointsCollector, 
            IFilterWindow  filterWindow,
            ISelectionManager prehighlightSelectionManager, 
            IPreselectionSetManager preselectionSetManager,
            ISplitLinesInterpolator splitLinesInterpolator, 
            ITemporaryPointsSelectionManager temporaryPointsSelectionManager,
            ITemporaryPointsStorage temporaryPointsStorage, 
            IHighlightActionManager highlightActionManager,
            IViewNavigator viewNavigator, 
            IMoveByMouseProvider moveByMouseProvider, 
            ISketchPlaneManager sketchPlaneManager,
            IZoomToFitManager zoomToFitManager, 
            IJournalListener journalListener)
        {
            _currentState = currentState;
            _soundsManager = soundsManager;
            _clickSimulator = clickSimulator;
            _filtersFactory = filtersFactory;
            _topoManager = topoManager;
            _solidIntersector = solidIntersector;
            _viewModelManager = viewModelManager;
            _hooksOrganiser = hooksOrganiser;
            _moveByArrowDirectionDefiner = moveByArrowDirectionDefiner;
            _viewSetter = viewSetter;
            _mainViewModelManager = mainViewModelManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _pathAnalyser = pathAnalyser;
            _pointsMover = pointsMover;
            _getConnectedPointSelectionProvider = getConnectedPointSelectionProvider;
            _getConnectedPointsPointsManager = getConnectedPointsPointsManager;
            _undoRedoManager = undoRedoManager;
            _surfaceRegionManager = surfaceRegionManager;
            _pointsAligner = pointsAligner;
            _viewChangeManager = viewChangeManager;
            _logger = logger;
            _creaseManager = creaseManager;
            _topoPointsCollector = topoPointsCollector;
            _filterWindow = filterWindow;
            _prehighlightSelectionManager = prehighlightSelectionManager;
            _preselectionSetManager = preselectionSetManager;
            _splitLinesInterpolator = splitLinesInterpolator;
            _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
            _temporaryPointsStorage = temporaryPointsStorage;
            _highlightActionManager = highlightActionManager;
            _viewNavigator = viewNavigator;
            _moveByMouseProvider = moveByMouseProvider;
            _sketchPlaneManager = sketchPlaneManager;
            _zoomToFitManager = zoomToFitManager;
            _journalListener = journalListener;
        }


        #region IPointsSelector Members

        /// <summary>
        ///     Sets the initial state, runs the selection loop until a finish condition, then
        ///     releases the hooks; like the other modes, it reports (true, true) to the main loop.
        /// </summary>
        public (bool success, bool create) Start(UIApplication uiapp)
        {
            // Must run before the loop because it fills the document, selection and UI fields that
            // every handler dereferences.
            SetIniState(uiapp);
            StartSingleSelectionInLoop();
            // Runs only after the loop has ended, so the hooks stay active for every selection
            // pass.
            UnregisterHooks();
            return (true, true);
        }

        /// <summary>
        ///     Starts main loop after which UI will be updated
        /// </summary>
        private void StartSingleSelectionInLoop()
        {
            while (true)
            {
                // StartSingleSelection returns true only when IsFinishLoop holds. Every command
                // branch returns false and keeps the loop going.
                if (StartSingleSelection()) break;

                // Refreshes counts, button states and the active view after each command before
                // the next dispatch.
                SetInfoToView();
            }

            UnhighlightAll();
        }

        /// <summary>
        ///     Unhighlights all highlighted entities
        /// </summary>
        private void UnhighlightAll()
        {
            // Returns early when nothing is highlighted, so no transaction is opened for an empty
            // set.
            if (!_highlightedTopoElementsManager.GetHighlightedElements().Any())
                return;

            using var transaction = new Transaction(_doc);

            // Inside the rolled-back selection transaction the document is already modifiable, and
            // Revit does not allow a second transaction to start there. The method then works
            // inside the open one and only opens its own when none is running.
            var wasModifiable = _doc.IsModifiable;

            if (!wasModifiable)
                transaction.Start(Initial.UnhighlightedAllTrans);

            // Passing an empty list replaces the whole highlighted set, instead of removing
            // elements one by one.
            _highlightedTopoElementsManager.SetHighlightedTopoElements(
                new List<IHighlightElement>());

            // Regenerates before any commit so the cleared highlight graphics are redrawn.
            _doc.Regenerate();

            if (!wasModifiable)
                transaction.Commit();
        }

        /// <summary>
        /// One pass of the outer loop. Returns true to stop the loop and false to continue.
        /// </summary>
        private bool StartSingleSelection()
        {
            // Advances the trajectory state before anything else, so a trajectory shown by an
            // earlier query is cleared on schedule even if the loop finishes now.
            ProccedGetConnectionPointsTraectory();

            // Finish values such as FinishWithSucceed are not cases in the switch below. Checking
            // them first keeps them from reaching the default branch.
            if (IsFinishLoop()) return true;

            // When MainMode is Deactivated, HightlightAll is turned into None, so this pass enters
            // plain selection.
            CheckPostAction();

            switch (_currentState.PostAction)
            {
                case PostAction.None:
                    // The idle state. It enters the inner transactional selection loop, which
                    // returns when the user finishes or asks for a command this loop handles.
                    StartSelectionMainWithTrans();
                    break;

                case PostAction.CustomCommand4:
                    MovePoints();
                    break;

                case PostAction.MoveByArrow:
                    MoveByArrow();
                    break;

                case PostAction.CustomCommand7:
                    CopyPoints();
                    break;

                case PostAction.CustomCommand8:
                    Undo();
                    break;

                case PostAction.CustomCommand9:
                    Redo();

                    break;

                case PostAction.CustomCommand10:
                    SpecifySurfaceRegion();

                    break;

                case PostAction.CustomCommand11:
                    AlignPoints();
                    break;

                case PostAction.CustomCommand12:

                    ActivateWorkPlane();
                    break;

                case PostAction.CustomCommand13:
                    DeleteHighlighted();
                    break;

                case PostAction.CustomCommand19:
                    AddElevation();

                    break;

                case PostAction.CustomCommand30:
                    SetNewElevationToPoints();

                    break;

                case PostAction.SplitLinesInterpolate:
                    InterpolateSplitLines();
                    break;

                case PostAction.MouseMoveByNormal:
                    MoveByPressedButton();

                    break;


                // Values this switch does not list throw ArgumentOutOfRangeException. Actions
                // belonging to the inner loop must therefore be consumed or reset before control
                // comes back here.
                default: throw new ArgumentOutOfRangeException();
            }
            return false;
        }

        /// <summary>
        /// Takes the first point on the current plane from the temporary selection manager and
        /// hands it to the mouse-move provider as the start of the drag.
        /// </summary>
        private void MoveByPressedButton()
        {
            var firstPoint = _temporaryPointsSelectionManager.GetFirstPointOnPlaneForMovePressedButton();
            _moveByMouseProvider.Start(_uiApp, firstPoint);
        }

        /// <summary>
        /// Wraps the whole inner loop in a single transaction that is rolled back at the end.
        /// Highlight and preview changes made during picking are temporary, while persistent edits
        /// happen in the outer loop. Always returns false.
        /// </summary>
        private bool StartSelectionMainWithTrans()
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start(Main.StartSelectionMainWithTransName);
                while (true)
                {
                    // StartSelectionMain returns true on a finish condition or on any PostAction
                    // it does not handle, which hands that action to the outer switch.
                    if (StartSelectionMain())
                        break;

                    SetInfoToView();
                }
                // Saves the view navigation state before the rollback and restores it after, so it
                // is kept across the discarded transaction.
                _viewNavigator.Save(_uidoc);
                transaction.RollBack();
                _viewNavigator.Restore();
                // Refreshes the temporary point storage after the rollback has removed the inner
                // changes.
                _temporaryPointsStorage.UpdateAll();
            }

            return false;
        }

        /// <summary>
        /// One pass of the inner loop, run inside the selection transaction. Returns true to leave
        /// that transaction.
        /// </summary>
        private bool StartSelectionMain()
        {
            ProccedGetConnectionPointsTraectory();
            if (IsFinishLoop()) return true;

            CheckPostAction();

            switch (_currentState.PostAction)
            {
                case PostAction.None:
                    // With no pending action, the inner loop waits in a rectangle pick.
                    StartPickRectangularSelection();

                    break;

                case PostAction.StartPickObjectSelection:
                    StartPickObjectSelection();
                    break;

                case PostAction.ChangePrehighlight:
                    // ChangePrehighlight always returns false, so the inner loop keeps running
                    // after the prehighlight is moved.
                    return ChangePrehighlight();

                case PostAction.ShowFilterWindow:
                    ShowFilterWindow();
                    break;

                case PostAction.GetConnecredPonts:
                    GetConnectedPoints();
                    break;

                case PostAction.GetBordersPoints:
                    GetBordersPoints();
                    break;


                case PostAction.PreHighlightNextSet:
                    // These four handlers reset PostAction themselves and return false at once, so
                    // the inner loop goes on.
                    PrehighlightNextSet();

                    return false;
                case PostAction.CheckCurrent:
                    CheckCurrent();
                    return false;
                case PostAction.UnhighlightPreviousSet:
                    UnhighlightPreviousSet();
                    return false;

                case PostAction.ZoomToFit:
                    ZoomToFit();
                    return false;

                default:
                    // Any other value, for example MoveByArrow or CustomCommand13, ends the inner
                    // loop. The transaction is rolled back and the outer switch then runs the
                    // command.
                    return true;
            }

            // Reached after rectangle picks, object picks, the filter window and point queries,
            // which all keep the inner loop running.
            return false;
        }

        /// <summary>
        /// Clears PostAction before zooming, so the next inner pass returns to picking.
        /// </summary>
        private void ZoomToFit()
        {
            _currentState.PostAction = PostAction.None;
            _zoomToFitManager.ZoomToFit();
        }

        /// <summary>
        /// Re-activates the work plane with the standard parameter and refreshes the temporary
        /// points that depend on it.
        /// </summary>
        private void ActivateWorkPlane()
        {
            _sketchPlaneManager.Activate(WorkPlaneActivator.StandartActivationParameter);
            _temporaryPointsStorage.UpdateAll();
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Moves the prehighlight from the currently prehighlighted element to the next one
        /// returned by the temporary selection manager. Either element may be null.
        /// </summary>
        private bool ChangePrehighlight()
        {
            _currentState.PostAction = PostAction.None;
            var (prehighlightedElement, element) = _temporaryPointsSelectionManager.GetElementsToChangePrehighlight();

            if (prehighlightedElement != null)
            {
                // Unhighlight clears the element's display. If it still reports IsHighlighted, it
                // belongs to the selection, so its normal selection highlight is drawn again
                // instead of being lost.
                prehighlightedElement.Unhighlight();

                if (prehighlightedElement.IsHighlighted)
                    prehighlightedElement.Highlight();

                // Unchecks the previous prehighlight set after the old element is unhighlighted.
                _prehighlightSelectionManager.UncheckPreviousSet();
            }

            if (element != null)
                element.PreHighlight();

            // Regenerates so the changed highlight graphics show up.
            _doc.Regenerate();

            return false;
        }

        private void InterpolateSplitLines()
        {
            _splitLinesInterpolator.Start(_uiApp);
        }

        /// <summary>
        /// Stops the multi-click simulator first, then unchecks the previous prehighlight set and
        /// regenerates.
        /// </summary>
        private void UnhighlightPreviousSet()
        {
            _clickSimulator.StopMultiClicker();
            _currentState.PostAction = PostAction.None;
            _prehighlightSelectionManager.UncheckPreviousSet();
            _doc.Regenerate();
        }

        /// <summary>
        /// Stores whether the manager's current set matches the reference of the last single crease
        /// picked. If no single crease has been picked yet, _lastReference is still null.
        /// </summary>
        private void CheckCurrent()
        {
            _currentState.PostAction = PostAction.None;
            _currentState.IsReferenceSame = _prehighlightSelectionManager.CheckCurrent(_lastReference);
        }

        /// <summary>
        /// Cycling to the next set works only when the prehighlighted element is an EnvCrease.
        /// Otherwise the action is just cleared.
        /// </summary>
        private void PrehighlightNextSet()
        {
            if (_temporaryPointsSelectionManager.GetPrehighlightedElement() is not EnvCrease inCrease)
            {
                _currentState.PostAction = PostAction.None;
                return;
            }

            // Builds a Reference from the crease's main element so the prehighlight manager can
            // find the set it belongs to.
            var currentReference =
                new Reference(_doc.GetElement(inCrease.GetMainElemId()));

            _prehighlightSelectionManager.ProcessPrehighlightNextSet(_uidoc, currentReference);
            // Marks the reference as the same after advancing, before PostAction is cleared.
            _currentState.IsReferenceSame = true;
            _currentState.PostAction = PostAction.None;

            _doc.Regenerate();
        }

        private void ShowFilterWindow()
        {
            _filterWindow.Show(_uiApp);
            _currentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Converts HightlightAll to None only when both hold: the action is HightlightAll and
        /// MainMode is Deactivated. In all other cases the action is left as it is.
        /// </summary>
        private void CheckPostAction()
        {
            if (!_currentState.PostAction.Equals(PostAction.HightlightAll) ||
                !_currentState.MainMode.Equals(MainMode.Deactivated)) return;

            _currentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// After aligning, all tool icons are unset and the action is cleared.
        /// </summary>
        private void AlignPoints()
        {
            _pointsAligner.Align(_uiApp);
            _viewModelManager.UnsetAllIconTools();
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        private void SpecifySurfaceRegion()
        {
            _surfaceRegionManager.Start(_uiApp);
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Clears highlights before undoing, so highlight state from the current model does not
        /// carry over into the restored one.
        /// </summary>
        private void Undo()
        {
            UnhighlightAll();
            _undoRedoManager.UndoLast();
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Clears highlights before redoing, for the same reason as Undo.
        /// </summary>
        private void Redo()
        {
            UnhighlightAll();
            _undoRedoManager.RedoLast();
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Finishes on either finish action, when the main window is no longer active, or when
        /// EscSender is ElementsSelectedInWindow and the mode is not Deactivated. For example, that
        /// sender with PickRectangle finishes, while the same sender with Deactivated does not.
        /// </summary>
        private bool IsFinishLoop()
        {
            return _currentState.PostAction.Equals(PostAction.FinishWithSucceed) ||
                   _currentState.PostAction.Equals(PostAction.FinishWithAbort) ||
                   !_currentState.IsMainWindowActive ||
                   (_currentState.EscSender.Equals(EscSender.ElementsSelectedInWindow)
                    && !_currentState.MainMode.Equals(MainMode.Deactivated));
        }

        /// <summary>
        /// After GetConnectedPoints sets ChangeToDelete, the next pass turns it into Delete. The
        /// pass after that unhighlights the trajectory and returns to Nothing. The trajectory
        /// therefore stays visible for one full pass after the query.
        /// </summary>
        private void ProccedGetConnectionPointsTraectory()
        {
            switch (_getConnectedPointsTraectoryAction)
            {
                case GetConnectedPointsTraectoryAction.Nothing:
                    return;
                case GetConnectedPointsTraectoryAction.ChangeToDelete:
                    _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Delete;
                    return;
                case GetConnectedPointsTraectoryAction.Delete:
                    _getConnectedPointsPointsManager.UnhighlightPreviousTraectory();
                    _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Nothing;
                    return;
            }

            // Reached only for an enum value not handled above.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Finds points connected to the currently highlighted points on the topo element and adds
        /// them to the highlighted set.
        /// </summary>
        private void GetConnectedPoints()
        {
            var connectedPoints =
                _getConnectedPointSelectionProvider
                    .Start(_topoManager.GetTopoElement(),
                        _highlightedTopoElementsManager.GetHighlightedPoints());

            _currentState.PostAction = PostAction.None;
            // Schedules the shown trajectory for removal two passes later.
            _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.ChangeToDelete;
            _highlightedTopoElementsManager.ProcessHighlightedElements(
                connectedPoints.Cast<IHighlightElement>().ToList(),
                HighlightAction.Add);

            // Refreshes the active view and regenerates so the added highlights are drawn.
            _uidoc.RefreshActiveView();
            _doc.Regenerate();
        }

        /// <summary>
        /// Copies the highlighted elements through the points mover and then resets the action and
        /// the tool icons.
        /// </summary>
        private void CopyPoints()
        {
            _viewModelManager.SetIsMultipleCopyVisible(true);
            _viewModelManager.SetIsMultipleCopyVisible(false);

            _pointsMover.CopyTopoPoints(_uiApp, _highlightedTopoElementsManager.GetHighlightedElements());
            _currentState.PostAction = PostAction.None;
            _viewModelManager.UnsetAllIconTools();
        }

        /// <summary>
        /// Moves all highlighted elements, both points and creases, through the points mover, then
        /// resets the action and the tool icons.
        /// </summary>
        private void MovePoints()
        {
            _pointsMover.MoveTopoElements(_uiApp,
                _highlightedTopoElementsManager.GetHighlightedElements());
            _currentState.PostAction = PostAction.None;
            _viewModelManager.UnsetAllIconTools();
        }

        /// <summary>
        /// Switches to SelectPoints while the path analyser runs, then maps each returned XYZ to a
        /// topo point and adds those points to the highlight. The mode is set back to
        /// SelectAvailable afterwards.
        /// </summary>
        private void GetBordersPoints()
        {
            _currentState.PostAction = PostAction.None;
            _currentState.SelectionMode = SelectionMode.SelectPoints;

            var points = _pathAnalyser.Start(_uiApp, _topoManager.GetTopoElement());

            var topoPoints = GetTopoPointsFromPoints(points);
            _highlightedTopoElementsManager.ProcessHighlightedElements(
                topoPoints.Cast<IHighlightElement>().ToList(),
                HighlightAction.Add);
            _currentState.SelectionMode = SelectionMode.SelectAvailable;
        }

        /// <summary>
        /// Maps each XYZ one-to-one through the collector and keeps the order of the input list.
        /// </summary>
        private IList<ITopoPoint> GetTopoPointsFromPoints(IList<XYZ> points) =>
            points.Select(_topoPointsCollector.GetTopoPointByPoint).ToList();

        /// <summary>
        /// ChangeView is skipped when EscSender is ElementsSelectedInWindow, so a selection made in
        /// the window does not switch the view mode.
        /// </summary>
        private void SetInfoToView()
        {
            SetNumberOfSelectedPoints();

            SetIsGetConnectedPointsEnabled();

            SetIsSplitLinesInterpolateVisible();

            if (!_currentState.EscSender.Equals(EscSender.ElementsSelectedInWindow))
                ChangeView();

            SetIsFinishEnabled();
        }

        /// <summary>
        /// Shows the split-line interpolation tool only when the interpolator reports it is
        /// available.
        /// </summary>
        private void SetIsSplitLinesInterpolateVisible()
        {
            var isAvailable = _splitLinesInterpolator.IsAvailable();
            _viewModelManager.SetIsSplitLineInterpolateVisible(isAvailable);
        }

        /// <summary>
        /// Enables the connected-points tool only when at least one point is highlighted.
        /// </summary>
        private void SetIsGetConnectedPointsEnabled() =>
            _viewModelManager.SetIsGetConnectedPointsEnabled(
                _highlightedTopoElementsManager.GetHighlightedPoints().Any());

        /// <summary>
        /// Finish is enabled only while a topo element exists.
        /// </summary>
        private void SetIsFinishEnabled()
        {
            var isEnable = _topoManager.IsTopoExist();
            _mainViewModelManager.SetIsFinishEnabled(isEnable);
        }

        /// <summary>
        /// Shows the selected-element count as text, for example 3 becomes "3".
        /// </summary>
        private void SetNumberOfSelectedPoints()
        {
            var count = _highlightedTopoElementsManager.GetNumberOfSelectedTopoElements();
            _viewModelManager.SetNumberOfPoints(count.ToString());
        }

        /// <summary>
        /// Gets a view-relative direction for the pressed arrow and scales it by MoveDist. A
        /// returned direction of (1,0,0) shifts everything highlighted by 1.0 along X.
        /// </summary>
        private void MoveByArrow()
        {
            _currentState.PostAction = PostAction.None;
            var direction = _moveByArrowDirectionDefiner.GetDirection(_currentState.MoveArrow, _doc.ActiveView);

            var isMoveSucceeded = _topoManager
                .MoveHighlightedTopoElements(direction * MoveDist);

            // An undo step is recorded only when the move succeeded.
            if (!isMoveSucceeded) return;

            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Deletes highlighted points and highlighted creases separately. Creases are passed to the
        /// topo manager as their lines.
        /// </summary>
        private void DeleteHighlighted()
        {
            _currentState.PostAction = PostAction.None;

            var highlightedTopoElements = _highlightedTopoElementsManager.GetHighlightedElements();
            // With nothing highlighted, it returns after clearing the action, records no undo step
            // and leaves the icons as they are.
            if (!highlightedTopoElements.Any()) return;

            _topoManager.DeletePoints(highlightedTopoElements.OfType<ITopoPoint>().ToList());
            _topoManager.DeleteCreases(highlightedTopoElements.OfType<EnvCrease>().Select(s=>s.Line).ToList());
            _undoRedoManager.AddToUndo();

            _viewModelManager.UnsetAllIconTools();

            // Rebuilds the preview creases after the deletion.
            UpdatePreviewCreases();
        }

        /// <summary>
        /// Always opens its own transaction, so it is only called from outer-loop commands that run
        /// after the selection transaction has been rolled back.
        /// </summary>
        private void UpdatePreviewCreases()
        {
            using var transaction = new Transaction(_doc);
            transaction.Start(Main.UpdatePreviewCreasesTransName);
            _creaseManager.UpdatePreviewCreases();
            transaction.Commit();
        }

        /// <summary>
        /// Adds the view model's elevation offset to each highlighted point. For example, points at
        /// Z 10 and 12 with an offset of 2.5 become 12.5 and 14.5.
        /// </summary>
        private void AddElevation()
        {
            _currentState.PostAction = PostAction.None;
            var elevation = _viewModelManager.GetAddedElevationValue();
            // Stops without an undo step when no value was entered, no points are highlighted, or
            // the offset is within tolerance of zero.
            if (!elevation.HasValue) return;
            var highlightedPoints = CollectTopoPointsFromHighlitElements();

            if (!highlightedPoints.Any()) return;

            if (Math.Abs(elevation.Value) < MathHelper.Tolerance) 
                return;

            var elevations = highlightedPoints.Select(s => s.XYZPoint.Z + elevation.Value).ToList();

            _topoManager.ChangePointsElevationIndividually(highlightedPoints, elevations);
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Sets every highlighted point to one absolute elevation taken from the view model.
        /// </summary>
        private void SetNewElevationToPoints()
        {
            _currentState.PostAction = PostAction.None;
            var elevation = _viewModelManager.GetElevationValue();
            if (!elevation.HasValue) return;
            var highlightedPoints = CollectTopoPointsFromHighlitElements();

            if (!highlightedPoints.Any()) return;

            // Skips the change and the undo step when every point is already within tolerance of
            // the target. For example, all points at 5.0 with a target of 5.0 leave the model
            // untouched.
            if (!NeedToChangeElevation(highlightedPoints, elevation.Value)) return;

            _topoManager.ChangePointsElevation(highlightedPoints, elevation.Value);
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Expands each highlighted element, point or crease, into its topo points. Distinct
        /// removes repeats, such as a point shared by two creases, using the points' equality.
        /// </summary>
        private IList<ITopoPoint> CollectTopoPointsFromHighlitElements()
        {
            var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
            return highlightedElements.SelectMany(s => s.GetTopoPoints()).Distinct().ToList();
        }

        /// <summary>
        /// True if at least one point differs from the target elevation by more than
        /// MathHelper.Tolerance.
        /// </summary>
        private bool NeedToChangeElevation(IList<ITopoPoint> highlightedPoints, double elevation)
        {
            return highlightedPoints.Any(x => Math.Abs(x.XYZPoint.Z - elevation) > MathHelper.Tolerance);
        }


        /// <summary>
        /// Runs one single-object pick through the temporary points selection manager, then applies
        /// the result unless the pick ended on an action that cancels it.
        /// </summary>
        private void StartPickObjectSelection()
        {
            try
            {
                _currentState.SelectionMode = SelectionMode.PickPoints;

                var highlightElements = _temporaryPointsSelectionManager.Start(_uiApp, new TemporaryPointsSelectionSettings());


                _currentState.SelectionMode = SelectionMode.SelectAvailable;


                // Remembers a reference only when the pick returned exactly one crease.
                SetLastReference(highlightElements);

                var postAction = _currentState.PostAction;

                // ClearIcon ends the pick without applying it and sets EscSender to
                // ChangedMainWindow.
                if (postAction.Equals(PostAction.ClearIcon))
                {
                    _currentState.EscSender = EscSender.ChangedMainWindow;
                    return;
                }

                // A switch to rectangle selection, or a clear request, also discards the picked
                // elements.
                if (_currentState.PostAction.Equals(PostAction.StartRectangleSelection)
                    || _currentState.PostAction.Equals(PostAction.ClearSelection))
                    return;

                // The highlight action, for example add or remove, comes from the action manager
                // and is applied to the picked elements.
                var highlightAction = _highlightActionManager.GetHighlightAction();

                _highlightedTopoElementsManager
                    .ProcessHighlightedElements(highlightElements, highlightAction);

                _temporaryPointsStorage.UpdateAll();
                _doc.Regenerate();
                _currentState.PostAction = PostAction.None;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                _temporaryPointsSelectionManager.Finish();
                if (!_viewChangeManager.SetPreviousView())
                    _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                // Other exceptions close the temporary selection. When the escape came from a
                // main-window change, the mode is reset, and if no action is pending all
                // highlights are cleared.
                _temporaryPointsSelectionManager.Finish();
                if (_currentState.EscSender.Equals(EscSender.ChangedMainWindow))
                {
                    _currentState.SelectionMode = SelectionMode.SelectAvailable;

                    var postAction = _currentState.PostAction;
                    if (postAction.Equals(PostAction.None))
                        UnhighlightAll();
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                ResetPreviewElement();
            }
        }

        /// <summary>
        /// Does nothing for empty or multi-element picks, or for a single element that is not an
        /// EnvCrease. In those cases _lastReference keeps its earlier value.
        /// </summary>
        private void SetLastReference(IList<IHighlightElement> highlightElements)
        {
            if (highlightElements.Count != 1) return;

            if (highlightElements[0]
                    is not EnvCrease crease) return;

            var currentElementId = crease.GetMainElemId();
            _lastReference = new Reference(_doc.GetElement(currentElementId));
        }

        private void ResetPreviewElement()
        {
            // Keeps the preview element when the pending action is ChangePrehighlight,
            // MouseMoveByNormal or ClearIcon, so the handler for that action can still use it. In
            // all other cases it is reset.
            if (!_currentState.PostAction.Equals(PostAction.ChangePrehighlight) 
                && !_currentState.PostAction.Equals(PostAction.MouseMoveByNormal) 
                && !_currentState.PostAction.Equals(PostAction.ClearIcon))
            
                _temporaryPointsSelectionManager.ResetPreviewElement();
        }

        /// <summary>
        /// At most one of the two calls changes the mode. For example, a count of 0 in
        /// PickRectangle switches to Deactivated, and a count of 3 in Deactivated switches to
        /// PickRectangle.
        /// </summary>
        private void ChangeView()
        {
            ChangeToStartViewIfNumberOfPointsZero();
            ChangeToPickPointViewIfNumberOfPointsNotZero();
        }

        /// <summary>
        /// Switches to Deactivated only when the mode is not already Deactivated and nothing is
        /// selected.
        /// </summary>
        private void ChangeToStartViewIfNumberOfPointsZero()
        {
            if (_currentState.MainMode.Equals(MainMode.Deactivated)) return;

            if (_highlightedTopoElementsManager.GetNumberOfSelectedTopoElements() != 0) return;

            _viewSetter.SetViews(MainMode.Deactivated);
            _currentState.MainMode = MainMode.Deactivated;
        }

        /// <summary>
        /// Switches to PickRectangle only when the mode is not already PickRectangle and at least
        /// one element is selected.
        /// </summary>
        private void ChangeToPickPointViewIfNumberOfPointsNotZero()
        {
            if (_currentState.MainMode.Equals(MainMode.PickRectangle)) return;

            if (_highlightedTopoElementsManager.GetNumberOfSelectedTopoElements() == 0) return;

            _viewSetter.SetViews(MainMode.PickRectangle);
            _currentState.MainMode = MainMode.PickRectangle;
        }

        /// <summary>
        /// Runs a Revit rectangle pick filtered to topo elements and applies the result to the
        /// highlighted set, inside the open selection transaction when one exists.
        /// </summary>
        private void StartPickRectangularSelection()
        {
            try
            {
                _currentState.SelectionMode = SelectionMode.PickRectangle;
                IList<Element> elements = _selection.PickElementsByRectangle(_filtersFactory
                    .GetHighlightedTopoElementSelectionFilter());

                _currentState.SelectionMode = SelectionMode.SelectAvailable;

                _logger.Append(
                    Main.PickObjectCycleNumberMassage + _currentState.PickObjectCycleNumber);
                _logger.Append(
                    Main.StartPickRectangularSelectionMassage + _currentState.PickObjectCycleNumber);

                // For SetActual, the elements Revit picked are replaced by the elements found
                // under the rectangle corners recorded by the hooks, in the active graphical view.
                if (_currentState.HighlightAction.Equals(HighlightAction.SetActual))
                {
                    var rectanglePoints = _hooksOrganiser.GetRectanglePoints();
                    elements = _solidIntersector.GetUnderRectangle(_uidoc.ActiveGraphicalView, rectanglePoints);
                }

                var references = elements.Select(s => new Reference(s)).ToList();

                using var transaction = new Transaction(_doc);

                // Inside the inner selection loop the document is already modifiable, so no new
                // transaction is started here.
                var wasModifiable = _doc.IsModifiable;

                if (!wasModifiable)
                    transaction.Start(Main.HighlightAllTransName);
                // In PointsOnly mode the action is forced to AddPoints, whatever the current
                // highlight action is.
                _highlightedTopoElementsManager
                    .ProcessReferences(references, _currentState.MainSelectionMode.Equals(MainSelectionMode.PointsOnly)
                        ? HighlightAction.AddPoints
                        : _currentState.HighlightAction);

                _doc.Regenerate();

                if (!wasModifiable)
                    transaction.Commit();

                _currentState.PostAction = PostAction.None;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // On a Revit InvalidOperationException from the pick, it logs the cycle number,
                // then goes back to the previous view or closes the main view if that fails.
                _logger.Append(Main.PickObjectCycleNumberMassage + _currentState.PickObjectCycleNumber);
                if (!_viewChangeManager.SetPreviousView())
                    _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                // Other exceptions log the cycle number and reset the action and mode, so the next
                // pass starts a fresh rectangle pick.
                _logger.Append(
                    Main.PickObjectCycleNumberMassage + _currentState.PickObjectCycleNumber);

                _currentState.PostAction = PostAction.None;
                _currentState.SelectionMode = SelectionMode.SelectAvailable;
            }
        }

        #endregion


        /// <summary>
        /// InitiateVariables runs first because later steps, such as the sketch plane setup, use
        /// _uiApp. Hooks are registered last, after the state they act on is ready.
        /// </summary>
        private void SetIniState(UIApplication uiApplication)
        {
            InitiateVariables(uiApplication);

            _preselectionSetManager.Init();
            _temporaryPointsStorage.UpdateAll();
            _currentState.SelectionMode = SelectionMode.SelectAvailable;
            _prehighlightSelectionManager.Init();
            _currentState.PostAction = PostAction.None;
            _sketchPlaneManager.Init(_uiApp);

            // Sounds are muted for the whole selection session.
            _soundsManager.Mute();

            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.EscSender = EscSender.ChangedMainWindow;
            // Starts with no trajectory scheduled for removal.
            _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Nothing;

            _sketchPlaneManager.Activate(WorkPlaneActivator.StandartActivationParameter);
            _mainViewModelManager.UnsetAllButtons();


            RegisterHooks();
        }

        /// <summary>
        /// Takes the selection, document and UI document from the same active UI document.
        /// </summary>
        private void InitiateVariables(UIApplication uiApplication)
        {
            _selection = uiApplication.ActiveUIDocument.Selection;
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiApp = uiApplication;
            _uidoc = uiApplication.ActiveUIDocument;
        }

        /// <summary>
        /// Registers the hooks with the argument false.
        /// </summary>
        private void RegisterHooks()
        {
            _hooksOrganiser.Register(false);
        }

        private void UnregisterHooks()
        {
            _hooksOrganiser.Unregister();
        }
    }
}
