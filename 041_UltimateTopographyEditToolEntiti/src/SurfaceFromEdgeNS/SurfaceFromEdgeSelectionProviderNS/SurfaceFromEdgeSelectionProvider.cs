/*
 * Runs an interactive Revit picking loop that previews topography points along picked edges, edge
 * chains or single points, and later adds them to the topography. Start caches the active document
 * and selection, then calls StartSelection repeatedly. StartSelection dispatches on the shared
 * CurrentState.PostAction: Undefined runs one pick in a transaction, while Undo, Redo, Insert and
 * ChooseOffset do their work and set the action back to Undefined so picking resumes.
 * Instructions, Toggle and ChangeAction end the loop, as does any unlisted value. On exit,
 * highlighted previews can be inserted after the user confirms, and previews are then deleted
 * unless the exit is for Instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using static UltimateTopographyEditTool.IoC.IoCContainer;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS
{
    /// <summary>
    /// Holds per-run Revit handles set by SetInitial and the last applied preview height. Progress
    /// is driven entirely by the static CurrentState, which other components also write.
    /// </summary>
    internal class SurfaceFromEdgeSelectionProvider : ISurfaceFromEdgeSelectionProvider
    {
        private Document _doc;

        private Selection _selection;
        private IFiltersFactory _filtersFactory;
        private ISurfaceFromEdgeCollector _edgeCollector;
        private readonly IViewModelManager _viewModelManager;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
        private readonly IViewChangeManager _viewChangeManager;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly ICreaseManager _creaseManager;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        /// <summary>
        /// Height last pushed to the previews by ChangePreview; null until the first offset change,
        /// so that change is always applied.
        /// </summary>
        private double? _lastOffset;
        private UIDocument _uiDoc;

        public SurfaceFromEdgeSelectionProvider(IFiltersFactory filtersFactory,
            ISurfaceFromEdgeCollector edgeCollector, IViewModelManager viewModelManager, ITopoManager topoManager,
            ITopoPointsCollector topoPointsCollector, IUndoRedoManager undoRedoManager, IFinishWithoutInsertMessage finishWithoutInsertMessage,
            IViewChangeManager viewChangeManager, IMainViewModelManager mainViewModelManager, ICreaseManager creaseManager, ITopoPointsDeleter topoPointsDeleter)
        {
            _filtersFactory = filtersFactory;
            _edgeCollector = edgeCollector;
            _viewModelManager = viewModelManager;
            _topoManager = topoManager;
            _topoPointsCollector = topoPointsCollector;
            _undoRedoManager = undoRedoManager;
            _finishWithoutInsertMessage = finishWithoutInsertMessage;
            _viewChangeManager = viewChangeManager;
            _mainViewModelManager = mainViewModelManager;
            _creaseManager = creaseManager;
            _topoPointsDeleter = topoPointsDeleter;
        }

        /// <summary>
        /// The loop body is empty because StartSelection does all the work. Insertion is checked
        /// before previews are deleted because AddPoints reads the highlighted entities.
        /// </summary>
        public void Start(UIApplication uiapp)
        {
            SetInitial(uiapp);
            while (StartSelection() is not true)
            {
            }

            CheckForInsertPreviewPoints();
            DeleteCurrentPreviews();
        }

        /// <summary>
        /// Returns early when leaving for Instructions (previews are kept), when nothing is
        /// highlighted, or when the user declines to insert. PostAction is saved and restored
        /// around AddPoints, which resets it to Undefined, so the exit reason that ended the loop
        /// stays in CurrentState.
        /// </summary>
        private void CheckForInsertPreviewPoints()
        {
            if (CurrentState.PostAction.Equals(PostAction.Instructions))
                return;

            if (_edgeCollector.AreHighlightedAny() is not true)
                return;

            if (_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.Edge) is not true)
                return;

            var postAction = CurrentState.PostAction;
                    
            AddPoints();

            CurrentState.PostAction = postAction;
        }

        /// <summary>
        /// Skipped for Instructions so the previews survive. Otherwise it removes the highlighted
        /// previews and refreshes the point cache in the same transaction.
        /// </summary>
        private void DeleteCurrentPreviews()
        {
            if (CurrentState.PostAction.Equals(PostAction.Instructions))
                return;

            using var transaction = new Transaction(_doc);
            transaction.Start("Deleting preview points");
            _edgeCollector.DeleteHighlighted();
            _topoPointsCollector.UpdatePoints();
            transaction.Commit();
        }

        /// <summary>
        /// Returning false keeps Start's loop running, and returning true stops it. Each working
        /// branch resets PostAction itself, so the next pass falls back to picking.
        /// </summary>
        private bool StartSelection()
        {
            var postAction = CurrentState.PostAction;

            switch (postAction)
            {
                case PostAction.Undefined:
                    SingleSelectionWithTransaction();
                    return false;
                case PostAction.Undo:
                    UndoPoints();
                    return false;
                case PostAction.Redo:
                    Redo();
                    return false;
                case PostAction.Insert:
                    AddPoints();
                    return false;
                case PostAction.ChooseOffset:
                    ChangePreview();
                    return false;
                case PostAction.Instructions:
                case PostAction.Toggle:
                case PostAction.ChangeAction:
                    return true;
            }

            return true;
        }

        /// <summary>
        /// PostAction is reset before the comparison, so the loop returns to picking even when the
        /// height is unchanged and nothing is redrawn.
        /// </summary>
        private void ChangePreview()
        {
            CurrentState.PostAction = PostAction.Undefined;
            if (AreOffsetSame())
                return;
            // The new height is recorded before the redraw so that a later ChooseOffset with the
            // same value is skipped.
            _lastOffset = _viewModelManager.GetSurfaceFromEdgeHeight();
            using var transaction = new Transaction(_doc);
            transaction.Start("Change preview");
            _edgeCollector.ChangeElevationForHighlighted();
            transaction.Commit();
            _topoPointsCollector.UpdatePoints();
        }

        private bool AreOffsetSame()
        {
            // Heights within 0.003 count as equal. For example, a last value of 1.000 and a new
            // value of 1.002 differ by 0.002 and are skipped, while 1.005 is applied.
            return _lastOffset.HasValue && Math.Abs(_viewModelManager.GetSurfaceFromEdgeHeight() - _lastOffset.Value) < 0.003;
        }

        /// <summary>
        /// Points are read from the highlighted entities first, because DeleteCurrentPreviews
        /// removes those highlights. The undo entry is registered before the points are added to
        /// the topography.
        /// </summary>
        private void AddPoints()
        {
            // PostAction is set to Undefined here so the loop resumes picking after an Insert.
            var currentTopoPoints = GetTopoPointsFromHighlighted();
            DeleteCurrentPreviews();
            _undoRedoManager.AddToUndo();

            CurrentState.PostAction = PostAction.Undefined;
            _topoManager.AddTopoPointsToTopo(currentTopoPoints);
            UpdateCreasesPreview();
        }

        /// <summary>
        /// Crease previews are refreshed in their own transaction after the topography changes. The
        /// point cache is refreshed after commit.
        /// </summary>
        private void UpdateCreasesPreview()
        {
            using var transaction = new Transaction(_doc);
            transaction.Start("Creases");
            _creaseManager.UpdatePreviewCreases();
            transaction.Commit();
            _topoPointsCollector.UpdatePoints();
        }

        /// <summary>
        /// The collection runs inside its own named transaction, and the point cache is refreshed
        /// after commit before the list is returned.
        /// </summary>
        private IList<ITopoPoint> GetTopoPointsFromHighlighted()
        {
            using var transaction = new Transaction(_doc);
            transaction.Start("topographic_surface_tool_add_points_transaction");
            var currentTopoPoints = _edgeCollector.GetTopoPointsFromHighlightedEntities();
            transaction.Commit();
            _topoPointsCollector.UpdatePoints();
            return currentTopoPoints;
        }

        private void UndoPoints()
        {
            _undoRedoManager.UndoLast();
            CurrentState.PostAction = PostAction.Undefined;
        }

        private void Redo()
        {
            _undoRedoManager.RedoLast();
            CurrentState.PostAction = PostAction.Undefined;
        }

        /// <summary>
        /// Groups the deletions and highlight changes caused by one pick into a single committed
        /// transaction, and refreshes the point cache before that commit.
        /// </summary>
        private void SingleSelectionWithTransaction()
        {
            using var transaction = new Transaction(_doc);
            {
                 SetNoModalMessagesForTransaction(transaction);
                 transaction.Start("topographic_surface_tool_transaction_change_preview_curves");
                 StartSingleSelection();
                _topoPointsCollector.UpdatePoints();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Turns off forced modal failure handling on this transaction, so failures raised while
        /// the user is picking are not forced into a modal dialog.
        /// </summary>
        private void SetNoModalMessagesForTransaction(Transaction transaction)
        {
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
        }

        /// <summary>
        /// SelectionByPoint picks a point, and SelectionByEdge picks a chain or a single edge
        /// depending on the view model. Any other mode does nothing on this pass.
        /// </summary>
        private void StartSingleSelection()
        {
            var option = _viewModelManager.SurfaceFromEdgeGetOption();

            if (option is not SurfaceFromEdgeSelectionMode.SelectionByPoint)
            {
                if (option is SurfaceFromEdgeSelectionMode.SelectionByEdge)
                {
                    if (_viewModelManager.SurfaceFromEdgeIsChain())
                        SelectEdgeChain();
                    else
                        SelectEdge();
                }

                return;
            }

            SelectPoint();
        }

        /// <summary>
        /// EscSender is set before PickObject so that a later escape is attributed to the
        /// selection. An InvalidOperationException goes back to the previous view, or closes the
        /// main view if that fails. Any other exception goes to ChangeToChangeModeIsNeeded.
        /// </summary>
        private void SelectEdgeChain()
        {
            Reference pickObject = null;
            CurveSet set = null;
            try
            {
                CurrentState.EscSender = EscSender.Selection;
                pickObject =
                    _selection.PickObject(ObjectType.Element,
                        _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                // A null set means the collector found no curve set for the pick, so the pick is
                // ignored.
                set = _edgeCollector.GetNearestCurveSet(pickObject);
                if (set is null)
                    return;

                // The pick toggles the whole set: a highlighted set is cleared, otherwise its
                // curves are highlighted.
                if (set.IsHighlighted())
                    UnhighlightSet(set);
                else
                    HighlightSet(set);
            }
            catch (InvalidOperationException e)
            {
                if (_viewChangeManager.SetPreviousView() is not true)
                    _mainViewModelManager.CloseView();
            }
            catch
            {
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Switches to ChangeAction and User mode only when the escape did not come from the
        /// command button and no other action is pending. ChangeAction then makes StartSelection
        /// end the loop.
        /// </summary>
        private void ChangeToChangeModeIsNeeded()
        {
            if (CurrentState.EscSender.Equals(EscSender.CommandButton))
                return;
            if (CurrentState.PostAction.Equals(PostAction.Undefined) is not true)
                return;
            CurrentState.PostAction = PostAction.ChangeAction;
            CurrentState.MainMode = MainMode.User;
        }

        /// <summary>
        /// Only curves that the points collector accepts and that are not yet highlighted are
        /// processed. Their existing preview points and main curve elements are deleted before they
        /// are highlighted again at the current height. If no curve qualifies, nothing changes.
        /// </summary>
        private void HighlightSet(CurveSet curveSet)
        {
            var enumerable = curveSet.HighlightedCurves.Where(x => _topoPointsCollector.CanBeAdded(x));
            var currentCurves = enumerable.Where(x => x.IsHighlighted is false).ToList();
            if (currentCurves.Any() is not true)
                return;

            var topoPointsToDelete = currentCurves.SelectMany(s => s.ResetAndGetCurrentTopoPoints()).ToList();
            _topoPointsDeleter.Delete(_doc, topoPointsToDelete);

            // Ids that are null, invalid or already gone are filtered out so Document.Delete
            // receives only existing elements.
            var currentElementIds = currentCurves.Select(s => s.GetMainCurveId).Where(x => IsValidId(_doc, x)).ToList();
            if (currentElementIds.Any())
                _doc.Delete(currentElementIds);
            
            foreach (var currentCurve in currentCurves)
                currentCurve.Highlight(_viewModelManager.GetSurfaceFromEdgeHeight());
        }

        private void UnhighlightSet(CurveSet curveSet)
        {
            curveSet.Unhighlight(_doc);
        }

        /// <summary>
        /// The picked element's global point is mapped to a topography point. Picking a highlighted
        /// point deletes it, and picking any other point highlights it. Exceptions are handled the
        /// same way as in the edge pickers.
        /// </summary>
        private void SelectPoint()
        {
            Reference pickObject = null;
            ITopoPoint topoPoint = null;
            try
            {
                CurrentState.EscSender = EscSender.Selection;
                pickObject =
                    _selection.PickObject(ObjectType.Element,
                        _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                // A null result means no point matched the picked location, so nothing changes.
                topoPoint = _edgeCollector.GetPoint(pickObject.GlobalPoint);
                if (topoPoint is null)
                    return;

                if (topoPoint.IsHighlighted)
                {
                    _topoPointsDeleter.Delete(_doc, [topoPoint]);
                    return;
                }

                topoPoint.Highlight();
            }
            catch (InvalidOperationException)
            {
                if (_viewChangeManager.SetPreviousView() is not true)
                    _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Unlike the chain picker, EscSender is set before the try block, with the same result for
        /// the later escape handling.
        /// </summary>
        private void SelectEdge()
        {
            CurrentState.EscSender = EscSender.Selection;
            try
            {
                var pickObject =
                    _selection.PickObject(ObjectType.Element,
                        _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                var nearestCurveSet = _edgeCollector.GetNearestCurve(pickObject);
                if (nearestCurveSet is null)
                    return;

                // A highlighted curve is switched off by deleting its preview points and, if it
                // still exists, its main curve element.
                if (nearestCurveSet.IsHighlighted)
                {
                    var topoPointsToDelete = nearestCurveSet.GetTopoPointsToDelete();
                    var id = nearestCurveSet.GetMainCurveId;
                    _topoPointsDeleter.Delete(_doc, topoPointsToDelete);
                    if (IsValidId(_doc, id))
                        _doc.Delete(id);
                    return;
                }
                
                // An unhighlighted curve is reset first, with its leftover points and main curve
                // deleted, before it is highlighted at the current height.
                var allTopoPoints = nearestCurveSet.ResetAndGetCurrentTopoPoints().ToList();
                var elementId = nearestCurveSet.GetMainCurveId;
                _topoPointsDeleter.Delete(_doc, allTopoPoints);
                if (IsValidId(_doc, elementId))
                    _doc.Delete(elementId);
                nearestCurveSet.Highlight(_viewModelManager.GetSurfaceFromEdgeHeight());
            }
            catch (InvalidOperationException)
            {
                if (_viewChangeManager.SetPreviousView() is not true)
                    _mainViewModelManager.CloseView();
            }
            catch (Exception)
            {
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Returns false for a null id, for InvalidElementId, for an id with no element in the
        /// document, and for an element that is no longer a valid object.
        /// </summary>
        private bool IsValidId(Document doc, ElementId? elementId)
        {
            if (elementId is null)
                return false;
            if (elementId.Equals(ElementId.InvalidElementId))
                return false;
            var element = doc.GetElement(elementId);
            if (element is null)
                return false;
            return element.IsValidObject;
        }

        /// <summary>
        /// Caches the active UI document, its Document and its Selection. It also clears the
        /// remembered offset and sets PostAction to Undefined, so every Start begins with a pick.
        /// </summary>
        private void SetInitial(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _selection = uiapp.ActiveUIDocument.Selection;
            _uiDoc = uiapp.ActiveUIDocument;
            _lastOffset = null;
            CurrentState.PostAction = PostAction.Undefined;
        }
    }
}
