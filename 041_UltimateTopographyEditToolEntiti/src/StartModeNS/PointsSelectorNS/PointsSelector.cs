/*
 * Runs the interactive selection loop of the topography editing start mode inside Revit, driven by
 * a PostAction value on a shared current-state object. Other components and the handlers
 * themselves set that value, and each loop pass reads it, performs the matching edit or selection
 * step, and usually sets it back to StartRegularSelection. An outer loop handles the steps that
 * change the document, such as elevation edits, deletes, moves, copies, undo and redo, alignment
 * and rectangle selection. For regular selection it opens a transaction in which an inner loop
 * runs point picking, prehighlight cycling, the filter window and connected-point searches, and it
 * rolls that transaction back when the inner loop exits. Both loops stop on FinishWithSucceed,
 * FinishWithAbort or loss of the main window, and between passes they push counts and button
 * states to the view models. The Revit application, document, UI document and selection are cached
 * by InitiateVariables and must be set before any loop runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.EnumsNS.TopoLayerEnumNS;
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
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagers.TopoElementManagerNS;
using UltimateTopographyEditTool.IoC;
using CommonBoundingBoxCalculator = UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.CommonBoundingBoxCalculator;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// Most handlers below read or write _currentState, so the order in which PostAction,
    /// SelectionMode and EscSender are set inside a handler decides which branch the next loop pass
    /// takes.
    /// </summary>
    internal class PointsSelector : IPointsSelector
    {
        /// <summary>
        /// Scale applied to the arrow direction in MoveByArrow; with a value of 1, one step moves
        /// the highlighted elements by the direction vector itself, in the document's internal
        /// length units.
        /// </summary>
        private const double MoveDist = 1;
        /// <summary>
        /// The selection, document, UI document and application fields are filled only by
        /// InitiateVariables and stay null until it runs.
        /// </summary>
        private Selection _selection;
        private Document _doc;
        private UIDocument _uidoc;
        private readonly ICurrentState _currentState;
        private readonly ISoundsManager _soundsManager;
        private readonly IClickSimulator _clickSimulator;
        private readonly IFiltersFactory _filtersFactory;
        private readonly ITopoManager _topoManager;
        private readonly IBoundingBoxIntersector _solidIntersector;
        private readonly IViewModelManager _viewModelManager;
        private readonly IHooksOrganiser _hooksOrganiser;
        private readonly IMoveByArrowDirectionDefiner _moveByArrowDirectionDefiner;
        private readonly IViewSetter _viewSetter;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly IPathAnalyser _pathAnalyser;
        private readonly IPointsMover _pointsMover;
        private UIApplication _uiApp;
        private readonly IGetConnectedPointSelectionProvider _getConnectedPointSelectionProvider;
        private readonly IGetConnectedPointsPointsManager _getConnectedPointsPointsManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ISpecifySurfaceRegionManager _surfaceRegionManager;
        private readonly IPointsAlignManager _pointsAligner;
        private readonly IViewChangeManager _viewChangeManager;
        private readonly ILogger _logger;
        private readonly ICreaseManager _creaseManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IFilterWindow _filterWindow;
        private readonly ISelectionManager _prehighlightSelectionManager;
        private readonly IPreselectionSetManager _preselectionSetManager;
        private readonly ISplitLinesInterpolator _splitLinesInterpolator;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IHighlightActionManager _highlightActionManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly IMoveByMouseProvider _moveByMouseProvider;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly IZoomToFitManager _zoomToFitManager;
        private readonly IJournalListener _journalListener;
        /// <summary>
        /// Two-step countdown for clearing the trajectory drawn by GetConnectedPoints;
        /// ProccedGetConnectionPointsTraectory advances it once per loop pass.
        /// </summary>
        private GetConnectedPointsTraectoryAction _getConnectedPointsTraectoryAction;
        /// <summary>
        /// Reference to the main element of the last crease that was picked on its own; it is kept
        /// across picks that don't replace it and is passed to CheckCurrent.
        /// </summary>
        private Reference _lastReference;

        /// <summary>
        /// Only stores the injected services; no Revit object is touched here, so the
        /// document-related fields are set later by SetIniState.
        /// </summary>
        public PointsSelector(ICurrentState currentState, ISoundsManager soundsManager, 
            IClickSimulator clickSimulator, IFiltersFactory filtersFactory, ITopoManager topoManager,
            IBoundingBoxIntersector solidIntersector, IViewModelManager viewModelManager, 
            IHooksOrganiser hooksOrganiser, IMoveByArrowDirectionDefiner moveByArrowDirectionDefiner, 
            IViewSetter viewSetter, IMainViewModelManager mainViewModelManager, 
            IHighlightedTopoElementsManager highlightedTopoElementsManager, IPathAnalyser pathAnalyser, 
            IPointsMover pointsMover, IGetConnectedPointSelectionProvider getConnectedPointSelectionProvider, 
            IGetConnectedPointsPointsManager getConnectedPointsPointsManager, IUndoRedoManager undoRedoManager, 
            ISpecifySurfaceRegionManager surfaceRegionManager, IPointsAlignManager pointsAligner, 
            IViewChangeManager viewChangeManager, ILogger logger, ICreaseManager creaseManager, 
            ITopoPointsCollector topoPointsCollector, IFilterWindow filterWindow, 
            ISelectionManager prehighlightSelectionManager, IPreselectionSetManager preselectionSetManager, 
            ISplitLinesInterpolator splitLinesInterpolator, ITemporaryPointsSelectionManager temporaryPointsSelectionManager, 
            ITemporaryPointsStorage temporaryPointsStorage, IHighlightActionManager highlightActionManager, 
            IViewNavigator viewNavigator, IMoveByMouseProvider moveByMouseProvider, 
            ISketchPlaneManager sketchPlaneManager, IZoomToFitManager zoomToFitManager, 
            IJournalListener journalListener)
        {
            _currentState = currentState;
            _filtersFactory = filtersFactory;
            _topoManager = topoManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _pathAnalyser = pathAnalyser;
            _highlightActionManager = highlightActionManager;
            _viewNavigator = viewNavigator;
            _solidIntersector = solidIntersector;
            _viewModelManager = viewModelManager;
            _zoomToFitManager = zoomToFitManager;
            _journalListener = journalListener;
            _getConnectedPointsPointsManager = getConnectedPointsPointsManager;
            _undoRedoManager = undoRedoManager;
            _moveByMouseProvider = moveByMouseProvider;
            _sketchPlaneManager = sketchPlaneManager;
            _soundsManager = soundsManager;
            _clickSimulator = clickSimulator;
            _surfaceRegionManager = surfaceRegionManager;
            _pointsAligner = pointsAligner;
            _viewSetter = viewSetter;
            _mainViewModelManager = mainViewModelManager;
            _preselectionSetManager = preselectionSetManager;
            _splitLinesInterpolator = splitLinesInterpolator;
            _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
            _temporaryPointsStorage = temporaryPointsStorage;
            _viewChangeManager = viewChangeManager;
            _logger = logger;
            _hooksOrganiser = hooksOrganiser;
            _moveByArrowDirectionDefiner = moveByArrowDirectionDefiner;
            _pointsMover = pointsMover;
            _getConnectedPointSelectionProvider = getConnectedPointSelectionProvider;
            _creaseManager = creaseManager;
            _topoPointsCollector = topoPointsCollector;
            _filterWindow = filterWindow;
            _prehighlightSelectionManager = prehighlightSelectionManager;
        }

        /// <summary>
        /// Outer loop: each pass handles one PostAction. When StartSingleSelection reports the
        /// finish state, the loop clears all highlights and exits; otherwise the view models are
        /// refreshed before the next pass.
        /// </summary>
        private void StartSingleSelectionInLoop()
        {
            while (true)
            {
                if (StartSingleSelection())
                {
                    UnhighlightAll();
                    break;
                }
                SetInfoToView();
            }
        }

        private void UnhighlightAll()
        {
            // Returns early when nothing is highlighted, so no transaction is opened and no
            // regeneration happens in that case.
            if (!_highlightedTopoElementsManager.GetHighlightedElements().Any())
                return;

            var trans = new Transaction(_doc);
            try
            {
                // Starts its own transaction only when none is open. Inside
                // StartSelectionMainWithTrans the document is already modifiable, so the change
                // joins that outer transaction and is discarded along with its rollback.
                bool isPrimaryTransaction = _doc.IsModifiable == false;
                if (isPrimaryTransaction)
                    trans.Start("Unhighlight all");
                // Passing an empty list replaces the whole highlighted set, which clears it.
                _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
                // Regenerates so the cleared highlight state is applied to the model before the
                // transaction, if this method owns one, commits.
                _doc.Regenerate();
                if (isPrimaryTransaction)
                    trans.Commit();
            }
            finally
            {
                trans?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when IsFinishLoop says to stop; every handled action returns false, so
        /// the outer loop keeps going.
        /// </summary>
        private bool StartSingleSelection()
        {
            ProccedGetConnectionPointsTraectory();

            if (IsFinishLoop())
                return true;

            CheckPostAction();
            // Actions that are handled only inside StartSelectionMain, such as ShowFilterWindow or
            // GetConnectedPoints, have no case here; any value that matches no case throws
            // ArgumentOutOfRangeException.
            switch (_currentState.PostAction)
            {
                case PostAction.SetNewElevationToPoints:
                    SetNewElevationToPoints();
                    break;
                case PostAction.AddElevation:
                    AddElevation();
                    break;
                case PostAction.DeleteHighlighted:
                    DeleteHighlighted();
                    break;
                case PostAction.MoveByArrow:
                    MoveByArrow();
                    break;
                case PostAction.MovePoints:
                    MovePoints();
                    break;
                case PostAction.CopyPoints:
                    CopyPoints();
                    break;
                case PostAction.Undo:
                    Undo();
                    break;

                case PostAction.Redo:
                    Redo();
                    break;
                case PostAction.SpecifySurfaceRegion:
                    SpecifySurfaceRegion();
                    break;
                case PostAction.AlignPoints:
                    AlignPoints();
                    break;
                case PostAction.ActivateWorkPlane:
                    ActivateWorkPlane();
                    break;
                // Runs the inner picking loop. When that loop exits on an action it doesn't
                // handle, for example StartRectangleSelection, the next outer pass dispatches that
                // action here, after the inner transaction has been rolled back.
                case PostAction.StartRegularSelection:
                    StartSelectionMainWithTrans();
                    break;
                case PostAction.InterpolateSplitLines:
                    InterpolateSplitLines();
                    break;
                case PostAction.MoveByPressedButton:
                    MoveByPressedButton();
                    break;
                case PostAction.StartRectangleSelection:
                    StartPickRectangularSelection();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return false;
        }

        private void MoveByPressedButton()
        {
            // Hands the first point on the work plane, as recorded by the temporary selection, to
            // the mouse-drag mover; ResetPreviewElement keeps the preview element when this action
            // is pending.
            _moveByMouseProvider.Start(_uiApp, _temporaryPointsSelectionManager.GetFirstPointOnPlaneForMovePressedButton());
        }

        private bool StartSelectionMainWithTrans()
        {
            var trans = new Transaction(_doc);
            try
            {
                trans.Start("Update selection");
                // Inner loop: repeats until StartSelectionMain returns true, refreshing the view
                // models between passes.
                while (StartSelectionMain() == false)
                {
                    SetInfoToView();
                }
                // The view state is saved just before the rollback and restored right after it, so
                // the navigator reapplies the view captured before the transaction's changes were
                // undone.
                _viewNavigator.Save(_uidoc);
                trans.RollBack();
                _viewNavigator.Restore();
                // Refreshes all temporary point graphics after the rollback has removed the
                // transaction's changes.
                _temporaryPointsStorage.UpdateAll();
            }
            finally
            {
                trans?.Dispose();
            }

            // Always false, so the outer loop keeps running and checks the finish state itself on
            // its next pass.
            return false;
        }

        /// <summary>
        /// Returns false to stay in the inner loop and true to leave it, either to finish or to let
        /// the outer loop handle the action.
        /// </summary>
        private bool StartSelectionMain()
        {
            ProccedGetConnectionPointsTraectory();

            if (IsFinishLoop())
                return true;

            CheckPostAction();
            switch (_currentState.PostAction)
            {
                case PostAction.StartPickObjectSelection:
                case PostAction.StartRegularSelection:
                    StartPickObjectSelection();
                    break;
                case PostAction.ShowFilterWindow:
                    ShowFilterWindow();
                    break;
                case PostAction.GetConnectedPoints:
                    GetConnectedPoints();
                    break;
                case PostAction.GetBorderPoints:
                    GetBordersPoints();
                    break;
                // These handlers set PostAction back to StartRegularSelection themselves, and the
                // inner loop continues with the next pick.
                case PostAction.PreHighlightNextSet:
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
                case PostAction.ChangePrehighlight:
                    return ChangePrehighlight();
                // Rectangle selection, the finish states and every action without a case here,
                // such as MovePoints or Undo, leave the inner loop, so StartSingleSelection
                // handles them outside the rolled-back transaction.
                case PostAction.StartRectangleSelection:
                case PostAction.FinishWithSucceed:
                case PostAction.FinishWithAbort:
                default:
                    return true;
            }
            return false;
        }

        private void ZoomToFit()
        {
            // PostAction is reset before zooming so the next inner pass returns to picking.
            _currentState.PostAction = PostAction.StartRegularSelection;
            _zoomToFitManager.ZoomToFit();
        }

        private void ActivateWorkPlane()
        {
            // Activates the work plane, resumes regular picking and then refreshes all temporary
            // points.
            _sketchPlaneManager.Activate();
            IoCContainer.CurrentState.PostAction = PostAction.StartRegularSelection;
            _temporaryPointsStorage.UpdateAll();
        }

        /// <summary>
        /// Moves the prehighlight from one element to another. It always returns false, so the
        /// inner loop continues.
        /// </summary>
        private bool ChangePrehighlight()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;
            var (elementToUnhighlight, elementToHighlight) = _temporaryPointsSelectionManager.GetElementsToChangePrehighlight();
            if (elementToUnhighlight != null)
            {
                // The highlighted flag is read before Unhighlight and, if it was set, Highlight is
                // called again, so an element that was selected stays selected after losing its
                // prehighlight.
                var isHighlighted = elementToUnhighlight.IsHighlighted;
                elementToUnhighlight.Unhighlight();
                if (isHighlighted)
                {
                    elementToUnhighlight.Highlight();
                }
                //we need to unlabel previous set as prehighlighted
                _prehighlightSelectionManager.UncheckPreviousSet();
            }

            // Either element may be null; the new one is prehighlighted only when present, and the
            // model is regenerated in both cases.
            elementToHighlight?.PreHighlight();
            _doc.Regenerate();
            return false;
        }

        private void InterpolateSplitLines()
        {
            _splitLinesInterpolator.Start(_uiApp);
        }

        private void UnhighlightPreviousSet()
        {
            // Stops the multi-click simulation before unchecking the previous prehighlight set and
            // returning to regular picking.
            _clickSimulator.StopMultiClicker();
            _prehighlightSelectionManager.UncheckPreviousSet();
            _currentState.PostAction = PostAction.StartRegularSelection;
            _doc.Regenerate();
        }

        private void CheckCurrent()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;
            // Records in IsReferenceSame whether _lastReference matches the selection manager's
            // current set; if no single crease has been picked yet, _lastReference is still null
            // when passed.
            _currentState.IsReferenceSame = _prehighlightSelectionManager.CheckCurrent(_lastReference);
        }

        private void PrehighlightNextSet()
        {
            // This works only when the prehighlighted element is a crease; for anything else it
            // just returns to regular picking.
            if (!(_temporaryPointsSelectionManager.GetPrehighlightedElement() is EnvCrease crease))
            {
                _currentState.PostAction = PostAction.StartRegularSelection;
                return;
            }

            // The reference is built from the crease's main element, the same way SetLastReference
            // builds _lastReference.
            var lastReference = new Reference(_doc.GetElement(crease.GetMainElemId()));

            _currentState.PostAction = PostAction.StartRegularSelection;
            // IsReferenceSame is forced to true before the next set is prehighlighted.
            _currentState.IsReferenceSame = true;
            _prehighlightSelectionManager.ProcessPrehighlightNextSet(_uidoc, lastReference);
            _doc.Regenerate();
        }

        private void ShowFilterWindow()
        {
            // PostAction is reset only after Show returns.
            _filterWindow.Show(_uiApp);
            _currentState.PostAction = PostAction.StartRegularSelection;
        }

        private void CheckPostAction()
        {
            // Rewrites StartPickObjectSelection to StartRegularSelection only in StartMode; in any
            // other main mode the value is left as it is, and StartSelectionMain handles it the
            // same way as StartRegularSelection.
            if (_currentState.PostAction.Equals(PostAction.StartPickObjectSelection) == false)
                return;
            if (!_currentState.MainMode.Equals(MainMode.StartMode))
                return;

            _currentState.PostAction = PostAction.StartRegularSelection;
        }

        private void AlignPoints()
        {
            _pointsAligner.Align(_uiApp);
            IoCContainer.CurrentState.PostAction = PostAction.StartRegularSelection;
            // After aligning, the tool icons are cleared and picking resumes.
            _viewModelManager.UnsetAllIconTools();
        }

        private void SpecifySurfaceRegion()
        {
            // Runs the surface region tool and then resumes regular picking.
            _surfaceRegionManager.Start(_uiApp);
            IoCContainer.CurrentState.PostAction = PostAction.StartRegularSelection;
        }

        private void Undo()
        {
            // All highlights are cleared first, then the last recorded step is undone, and then
            // picking resumes.
            UnhighlightAll();
            _undoRedoManager.UndoLast();
            IoCContainer.CurrentState.PostAction = PostAction.StartRegularSelection;
        }

        private void Redo()
        {
            // Same order as Undo: clear highlights, redo the last undone step, then resume
            // picking.
            UnhighlightAll();
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.StartRegularSelection;
        }


        private bool IsFinishLoop()
        {
            // Finishes when PostAction is either finish value, when the main window is not active,
            // or when the Esc came from the task bar while the main mode is not StartMode.
            // Example: window active, EscSender TaskBar and MainMode SelectMode gives true; the
            // same in StartMode gives false.
            var isFinish = _currentState.PostAction.Equals(PostAction.FinishWithSucceed) ||
                           _currentState.PostAction.Equals(PostAction.FinishWithAbort);

            if (!isFinish)
            {
                bool isMainWindowActive = _currentState.IsMainWindowActive;
                if (isMainWindowActive)
                {
                    if (_currentState.EscSender.Equals(EscSender.TaskBar))
                    {
                        isFinish = !_currentState.MainMode.Equals(MainMode.StartMode);
                    }
                }
                else
                    isFinish = true;
            }

            return isFinish;
        }

        /// <summary>
        /// Advances the clearing state one step per loop pass. GetConnectedPoints sets
        /// ChangeToDelete, the next pass turns it into Delete, and the pass after that unhighlights
        /// the previous trajectory and returns to Nothing. The trajectory therefore stays drawn
        /// through one full picking pass after its points are highlighted.
        /// </summary>
        private void ProccedGetConnectionPointsTraectory()
        {
            switch (_getConnectedPointsTraectoryAction)
            {
                case GetConnectedPointsTraectoryAction.Nothing:
                    break;
                case GetConnectedPointsTraectoryAction.ChangeToDelete:
                    _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Delete;
                    break;
                case GetConnectedPointsTraectoryAction.Delete:
                    _getConnectedPointsPointsManager.UnhighlightPreviousTraectory();
                    _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Nothing;
                    break;
                default:
                    // Any enum value outside the three handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }


        private void GetConnectedPoints()
        {
            // Searches across the topo element starting from the currently highlighted points,
            // then adds the result to the highlighted set.
            var selectedPoints = _getConnectedPointSelectionProvider.Start(_topoManager.GetTopoElement(), _highlightedTopoElementsManager.GetHighlightedPoints());
            _highlightedTopoElementsManager.ProcessHighlightedElements(selectedPoints.Cast<IHighlightElement>().ToList(), HighlightAction.Highlight);
            _currentState.PostAction = PostAction.StartRegularSelection;
            // Schedules the trajectory drawn by the search to be cleared two loop passes later.
            _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.ChangeToDelete;
            // Regenerates and refreshes so the new highlights appear before the next pick.
            _doc.Regenerate();
            _uidoc.RefreshActiveView();
        }

        private void CopyPoints()
        {
            // The multiple-copy option is shown only while the copy runs and is hidden again
            // afterwards.
            _viewModelManager.SetIsMultipleCopyVisible(true);
            _pointsMover.CopyTopoPoints(_uiApp, _highlightedTopoElementsManager.GetHighlightedElements());
            _currentState.PostAction = PostAction.StartRegularSelection;
            _viewModelManager.UnsetAllIconTools();
            _viewModelManager.SetIsMultipleCopyVisible(false);
        }

        private void MovePoints()
        {
            // Moves all highlighted elements, then resumes picking and clears the tool icons.
            _pointsMover.MoveTopoElements(_uiApp, _highlightedTopoElementsManager.GetHighlightedElements());
            _currentState.PostAction = PostAction.StartRegularSelection;
            _viewModelManager.UnsetAllIconTools();
        }

        private void GetBordersPoints()
        {
            IList<XYZ> points;
            IList<ITopoPoint> selectedPoints;
            _currentState.PostAction = PostAction.StartRegularSelection;

            // SelectionMode is Traectory only while the path analyser runs; the returned
            // coordinates are mapped to topo points and highlighted, and then the mode returns to
            // Element.
            _currentState.SelectionMode = SelectionMode.Traectory;
            points = _pathAnalyser.Start(_uiApp, _topoManager.GetTopoElement());
            selectedPoints = GetTopoPointsFromPoints(points);
            _highlightedTopoElementsManager.ProcessHighlightedElements(selectedPoints.Cast<IHighlightElement>().ToList(), HighlightAction.Highlight);
            _currentState.SelectionMode = SelectionMode.Element;
        }

        private IList<ITopoPoint> GetTopoPointsFromPoints(IList<XYZ> points)
        {
            // Produces one topo point per coordinate, in the same order, using the collector's
            // lookup.
            return points.Select(_topoPointsCollector.GetTopoPointByPoint).ToList();
        }

        private void SetInfoToView()
        {
            // The count and button availability are pushed first. ChangeView is skipped while the
            // last Esc came from the task bar, and the finish button is updated last.
            SetNumberOfSelectedPoints();
            SetIsSplitLinesInterpolateVisible();
            SetIsGetConnectedPointsEnabled();
            var escSender = _currentState.EscSender;
            if (!escSender.Equals(EscSender.TaskBar))
                ChangeView();

            SetIsFinishEnabled();
        }

        private void SetIsSplitLinesInterpolateVisible()
        {
            var isSplitLinesInterpolatorAvailable = _splitLinesInterpolator.IsAvailable();
            _viewModelManager.SetIsSplitLineInterpolateVisible(isSplitLinesInterpolatorAvailable);
        }

        private void SetIsGetConnectedPointsEnabled()
        {
            // Get connected points is enabled only when at least one point is highlighted.
            _viewModelManager.SetIsGetConnectedPointsEnabled(_highlightedTopoElementsManager.GetHighlightedPoints().Any());
        }

        private void SetIsFinishEnabled()
        {
            // Finish is enabled only when a topo element exists.
            var isTopoExist = _topoManager.IsTopoExist();
            _mainViewModelManager.SetIsFinishEnabled(isTopoExist);
        }

        private void SetNumberOfSelectedPoints()
        {
            var number = _highlightedTopoElementsManager.GetNumberOfSelectedTopoElements();
            _viewModelManager.SetNumberOfPoints(number.ToString());
        }

        private void MoveByArrow()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;

            // Example: a direction of (0,1,0) with MoveDist 1 moves the highlighted elements by
            // (0,1,0). An undo entry is added only when the move reports success.
            var direction = _moveByArrowDirectionDefiner.GetDirection(_currentState.MoveArrow, _doc.ActiveView);
            if (!_topoManager.MoveHighlightedTopoElements(direction * MoveDist))
                return;

            _undoRedoManager.AddToUndo();
        }

        private void DeleteHighlighted()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;

            // Nothing happens when the highlighted set is empty, apart from resetting PostAction.
            IList<IHighlightElement> highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
            if (!highlightedElements.Any())
                return;

            // Points and creases from the highlighted set are deleted in separate calls, and
            // creases are passed by their lines.
            _topoManager.DeletePoints(highlightedElements.OfType<ITopoPoint>().ToList());
            _topoManager.DeleteCreases(highlightedElements.OfType<EnvCrease>().Select(s => s.Line).ToList());
            // Preview creases are rebuilt before the undo entry is recorded.
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
            _viewModelManager.UnsetAllIconTools();
        }

        private void UpdatePreviewCreases()
        {
            // Unlike UnhighlightAll, this always starts its own transaction, so it must run while
            // no other transaction is open. The same transaction name is used after deletes and
            // after elevation changes.
            var trans = new Transaction(_doc);
            try
            {
                trans.Start("DeleteTopoPoints");
                _creaseManager.UpdatePreviewCreases();
                trans.Commit();
            }
            finally { trans?.Dispose(); }
        }

        /// <summary>
        /// Adds a relative offset to each distinct highlighted point. Example: points at Z 10.0 and
        /// 12.0 with an added value of 2.5 become 12.5 and 14.5.
        /// </summary>
        private void AddElevation()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;

            var elevation = _viewModelManager.GetAddedElevationValue();
            // When no value is entered, nothing changes.
            if (elevation.HasValue == false)
                return;
            var points = CollectTopoPointsFromHighlitElements();
            if (!points.Any())
                return;
            // Offsets smaller than 0.001 in magnitude are treated as zero and skipped, so no
            // crease update or undo entry is made.
            if (Math.Abs(elevation.Value) < 0.001)
                return;

            // Each point keeps its height difference from the others, unlike
            // SetNewElevationToPoints, which sets one absolute value for all of them.
            var newElevations = points.Select(s => s.XYZPoint.Z + elevation.Value).ToList();

            _topoManager.ChangePointsElevationIndividually(points, newElevations);
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Sets every distinct highlighted point to one absolute elevation.
        /// </summary>
        private void SetNewElevationToPoints()
        {
            _currentState.PostAction = PostAction.StartRegularSelection;

            var elevation = _viewModelManager.GetElevationValue();
            if (elevation.HasValue == false)
                return;

            var points = CollectTopoPointsFromHighlitElements();
            if (!points.Any())
                return;
            // Skips the change, the crease update and the undo entry when every point is already
            // within 0.001 of the target. Example: points at 5.0 and 5.0005 with a target of 5.0
            // are skipped, but one point at 5.01 makes all of them change.
            if (!NeedToChangeElevation(points, elevation.Value))
                return;
            _topoManager.ChangePointsElevation(points, elevation.Value);

            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
        }

        private IList<ITopoPoint> CollectTopoPointsFromHighlitElements()
        {
            var highlightElements = _highlightedTopoElementsManager.GetHighlightedElements();

            // Flattens the highlighted elements into their topo points and removes duplicates by
            // the points' equality, so a point reached through several highlighted elements is
            // changed only once.
            List<ITopoPoint> topoPoints = highlightElements.SelectMany(s => s.GetTopoPoints()).Distinct().ToList();

            return topoPoints;
        }

        private bool NeedToChangeElevation(IList<ITopoPoint> highlightedPoints, double elevation)
        {
            // True when at least one point differs from the target by more than 0.001; false for
            // an empty list.
            return highlightedPoints.Any(x => Math.Abs(x.XYZPoint.Z - elevation) > 0.001);
        }

        private void StartPickObjectSelection()
        {
            IList<IHighlightElement> highlightElements;
            try
            {
                // SelectionMode is Point during the pick and Element after it. EscSender is reset
                // to None before the pick, which the generic catch below relies on.
                _currentState.SelectionMode = SelectionMode.Point;
                _currentState.EscSender = EscSender.None;
                // One pick through the temporary selection manager with default settings.
                highlightElements = _temporaryPointsSelectionManager.Start(_uiApp, new TemporaryPointsSelectionSettings());
                SetLastReference(highlightElements);
                _currentState.SelectionMode = SelectionMode.Element;

                // These actions were set during the pick. Returning here skips applying the picked
                // elements, but the finally block still runs ResetPreviewElement.
                if (_currentState.PostAction.Equals(PostAction.FinishWithAbort) ||
                    _currentState.PostAction.Equals(PostAction.PreHighlightNextSet) ||
                    _currentState.PostAction.Equals(PostAction.UnhighlightPreviousSet))
                    return;

                // The highlight action is read before PostAction is reset and the picked elements
                // are applied.
                var highlightAction = _highlightActionManager.GetHighlightAction();
                _currentState.PostAction = PostAction.StartRegularSelection;
                _highlightedTopoElementsManager.ProcessHighlightedElements(highlightElements, highlightAction);
                _doc.Regenerate();
                _temporaryPointsStorage.UpdateAll();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // A Revit InvalidOperationException ends the temporary selection and switches to
                // the previous view, closing the main view only when no previous view could be
                // set.
                _temporaryPointsSelectionManager.Finish();
                if (_viewChangeManager.SetPreviousView())
                    return;
                _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                // Any other exception ends the selection and restores Element mode. Highlights are
                // cleared only when no Esc source was recorded and PostAction is still
                // StartRegularSelection.
                _temporaryPointsSelectionManager.Finish();
                _currentState.SelectionMode = SelectionMode.Element;
                if (_currentState.EscSender.Equals(EscSender.None) &&
                    _currentState.PostAction.Equals(PostAction.StartRegularSelection))
                    UnhighlightAll();
            }
            finally
            {
                // Runs on every path, including the early return above.
                ResetPreviewElement();
            }
        }

        private void SetLastReference(IList<IHighlightElement> highlightElements)
        {
            // Updates _lastReference only when exactly one crease was picked; any other pick
            // leaves the previous reference unchanged.
            if (highlightElements.Count != 1)
                return;

            if (!(highlightElements[0] is EnvCrease crease))
                return;

            var elementId = crease.GetMainElemId();

            _lastReference = new Reference(_doc.GetElement(elementId));
        }

        private void ResetPreviewElement()
        {
            // The preview element is kept for ChangePrehighlight, MoveByPressedButton and
            // FinishWithAbort, and reset for any other PostAction.
            bool keepPreview = _currentState.PostAction.Equals(PostAction.ChangePrehighlight) ||
                    _currentState.PostAction.Equals(PostAction.MoveByPressedButton) ||
                    _currentState.PostAction.Equals(PostAction.FinishWithAbort);

            if (keepPreview)
                return;

            _temporaryPointsSelectionManager.ResetPreviewElement();
        }


        /// <summary>
        /// At most one of the two switches applies, since the selected count is either zero or not:
        /// zero switches to the StartMode views and a non-zero count to the SelectMode views, each
        /// only when the mode differs.
        /// </summary>
        private void ChangeView()
        {
            ChangeToStartViewIfNumberOfPointsZero();

            ChangeToPickPointViewIfNumberOfPointsNotZero();
        }


        private void ChangeToStartViewIfNumberOfPointsZero()
        {
            if (_currentState.MainMode.Equals(MainMode.StartMode))
                return;
            if (_highlightedTopoElementsManager.GetNumberOfSelectedTopoElements() != 0)
                return;

            // The views are switched before MainMode is updated.
            _viewSetter.SetViews(MainMode.StartMode);
            _currentState.MainMode = MainMode.StartMode;
        }

        private void ChangeToPickPointViewIfNumberOfPointsNotZero()
        {
            if (_currentState.MainMode.Equals(MainMode.SelectMode))
                return;
            if (_highlightedTopoElementsManager.GetNumberOfSelectedTopoElements() == 0)
                return;

            // Same order as the StartMode switch: set the views, then record the mode.
            _viewSetter.SetViews(MainMode.SelectMode);
            _currentState.MainMode = MainMode.SelectMode;
        }

        private void StartPickRectangularSelection()
        {
            IList<Element> topoElements;
            try
            {
                // SelectionMode is Environment during the rectangle pick, and the cycle number is
                // logged before and after the pick.
                _currentState.SelectionMode = SelectionMode.Environment;
                _logger.Append($"{_currentState.PickObjectCycleNumber} cycle, start point");
                topoElements = _selection.PickElementsByRectangle(_filtersFactory.GetHighlightedTopoElementSelectionFilter());
                _logger.Append($"{_currentState.PickObjectCycleNumber} cycle, rectangularSelection");
                _currentState.SelectionMode = SelectionMode.Element;
                var highlightAction = _currentState.HighlightAction;
                // With HighlightAction None, the filtered picked elements are discarded and
                // replaced by the elements found under the rectangle corners from the hooks
                // organiser, in the active graphical view.
                if (highlightAction.Equals(HighlightAction.None))
                {
                    var points = _hooksOrganiser.GetRectanglePoints();
                    topoElements = _solidIntersector.GetUnderRectangle(_uidoc.ActiveGraphicalView, points);
                }

                var references = topoElements.Select(s => new Reference(s)).ToList();

                // Opens its own transaction; this method is reached only from the outer loop,
                // outside the inner rolled-back transaction.
                var trans = new Transaction(_doc);
                try
                {
                    trans.Start("Process Highlight");
                    // In the StartMode main selection mode, the rectangle always unhighlights;
                    // otherwise the current HighlightAction is applied.
                    _highlightedTopoElementsManager.ProcessReferences(references, _currentState.MainSelectionMode.Equals(MainSelectionMode.StartMode) ? HighlightAction.Unhighlight : _currentState.HighlightAction);
                    trans.Commit();
                }
                finally
                {
                    trans?.Dispose();
                }

                _currentState.PostAction = PostAction.StartRegularSelection;

            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // A Revit InvalidOperationException uses the same view fallback as
                // StartPickObjectSelection: the previous view, or closing the main view.
                _logger.Append($"{_currentState.PickObjectCycleNumber} cycle, finish at start point");
                if (_viewChangeManager.SetPreviousView())
                    return;
                _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                // Any other exception is logged, and the loop resumes regular picking in Element
                // mode.
                _logger.Append($"{_currentState.PickObjectCycleNumber} cycle, finish with exception for rect selection");
                _currentState.SelectionMode = SelectionMode.Element;
                _currentState.PostAction = PostAction.StartRegularSelection;
            }
        }

        private void SetIniState(UIApplication uiApplication)
        {
            // Order matters: InitiateVariables comes first because the later steps use _uiApp and
            // the document fields. The sketch plane is initialised before it is activated, and the
            // temporary points are refreshed last.
            InitiateVariables(uiApplication);
            RegisterHooks();
            _currentState.PostAction = PostAction.StartRegularSelection;
            _currentState.SelectionMode = SelectionMode.Element;
            _soundsManager.Mute();
            _getConnectedPointsTraectoryAction = GetConnectedPointsTraectoryAction.Nothing;
            IoCContainer.CurrentState.EscSender = EscSender.None;
            _mainViewModelManager.UnsetAllButtons();
            _prehighlightSelectionManager.Init();
            _preselectionSetManager.Init();
            _sketchPlaneManager.Init(_uiApp);
            _sketchPlaneManager.Activate();
            _temporaryPointsStorage.UpdateAll();
        }

        private void InitiateVariables(UIApplication uiApplication)
        {
            // Caches the active UI document's selection, document and UI document, along with the
            // application, for all later handlers.
            _selection = uiApplication.ActiveUIDocument.Selection;
            _doc = uiApplication.ActiveUIDocument.Document;
            _uidoc = uiApplication.ActiveUIDocument;
            _uiApp = uiApplication;
        }

        private void RegisterHooks() => _hooksOrganiser.Register(false);

        private void UnregisterHooks() => _hooksOrganiser.Unregister();

    }

}
