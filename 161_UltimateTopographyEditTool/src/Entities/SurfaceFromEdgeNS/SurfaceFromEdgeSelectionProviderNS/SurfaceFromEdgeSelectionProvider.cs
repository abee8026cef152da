/*
 * Runs an interactive Revit picking session in which the user toggles edges, edge chains or points
 * as preview curves and topo points, and can then add the highlighted previews to a topography.
 * Start captures the active document and then keeps dispatching on the shared PostAction value in
 * IoCContainer.CurrentState, which other code sets and each handler here resets to None. The loop
 * ends only when PostAction holds a value the dispatcher does not handle, such as Escape or Close.
 * After the loop, any previews still highlighted can be inserted once the user confirms a message,
 * and they are then removed. Document edits run in named transactions, mostly followed by a
 * refresh of the topo point collector.
 */
#region Namespaces
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;
using Autodesk.Revit.UI;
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
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

#endregion
namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS
{
    #region Class decralation
    internal class SurfaceFromEdgeSelectionProvider : ISurfaceFromEdgeSelectionProvider
    {
        #region Fields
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
        /// Height last applied to the previews by ChangePreview; null means no height has been
        /// applied yet in this session, so the next change request is always carried out.
        /// </summary>
        private double? _lastOffset;
        private UIDocument _uiDoc;

        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the injected services; the document, selection and UI document fields stay
        /// null until Start calls SetInitial.
        /// </summary>
        public SurfaceFromEdgeSelectionProvider(IFiltersFactory filtersFactory,
            ISurfaceFromEdgeCollector edgeCollector,
            IViewModelManager viewModelManager,
            ITopoManager topoManager,
            ITopoPointsCollector topoPointsCollector,
            IUndoRedoManager undoRedoManager,
            IFinishWithoutInsertMessage finishWithoutInsertMessage,
            IViewChangeManager viewChangeManager,
            IMainViewModelManager mainViewModelManager,
            ICreaseManager creaseManager,
            ITopoPointsDeleter topoPointsDeleter)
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
        #endregion
        #region Implemented Interfaces
        #region ISurfaceFromEdgeSelectionProvider
        #region Methods Declaration
        public void Start(UIApplication uiapp)
        {
            // Must run first, because every later step uses _doc, _selection or _uiDoc and expects
            // PostAction to start at None.
            SetInitial(uiapp);
            // The empty body is intended: StartSelection does one unit of work per pass and
            // returns true only for an unhandled PostAction, which ends the session.
            while (!StartSelection())
            {
            }
            // Insertion is offered before the previews are deleted; in the reverse order nothing
            // would remain highlighted to insert.
            CheckForInsertPreviewPoints();
            DeleteCurrentPreviews();
        }
        #endregion
        #endregion

        #endregion
        #region Private Methods

        /// <summary>
        /// Offers to insert leftover previews, but only when the session was not closed, something
        /// is highlighted and the user accepts the message.
        /// </summary>
        private void CheckForInsertPreviewPoints()
        {
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Close))
            {
                return;
            }

            if (!_edgeCollector.AreHighlightedAny())
            {
                return;
            }

            if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.Edge))
            {
                return;
            }

            // AddPoints ends by setting PostAction to None, so the value that ended the loop is
            // saved and put back for the code that runs next.
            var oldPostAction = IoCContainer.CurrentState.PostAction;
            AddPoints();
            IoCContainer.CurrentState.PostAction = oldPostAction;
        }

        /// <summary>
        /// On Close the previews are left as they are and no transaction is opened; AddPoints also
        /// calls this method after inserting points.
        /// </summary>
        private void DeleteCurrentPreviews()
        {
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Close))
            {
                return;
            }

            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StatesConstants.DeletePreviewPointsCommandName);
                _edgeCollector.DeleteHighlighted();
                _topoPointsCollector.UpdatePoints();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns false for None, Add, Undo, Redo and ChangePreview so Start runs another pass;
        /// any other value, such as Escape set by ChangeToChangeModeIsNeeded, returns true and
        /// stops the loop.
        /// </summary>
        private bool StartSelection()
        {
            PostAction postAction = IoCContainer.CurrentState.PostAction;
            switch (postAction)
            {
                case PostAction.None:
                    SingleSelectionWithTransaction();
                    return false;
                case PostAction.Add:
                    AddPoints();
                    return false;
                case PostAction.Undo:
                    UndoPoints();
                    return false;
                case PostAction.Redo:
                    Redo();
                    return false;
                case PostAction.ChangePreview:
                    ChangePreview();
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// PostAction is reset before the comparison, so a request with an unchanged height still
        /// sends the loop back to picking.
        /// </summary>
        private void ChangePreview()
        {
            IoCContainer.CurrentState.PostAction = PostAction.None;
            if (AreOffsetSame())
            {
                return;
            }
            // The new height is stored before the transaction, so a later request with the same
            // height is skipped by AreOffsetSame.
            _lastOffset = _viewModelManager.GetSurfaceFromEdgeHeight();
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StatesConstants.ChangeEdgeCollectionHeight);
                _edgeCollector.ChangeElevationForHighlighted();
                transaction.Commit();
            }
            _topoPointsCollector.UpdatePoints();
        }

        /// <summary>
        /// Treats heights as equal when they differ by less than 0.001; for example, a last height
        /// of 2.0 and a current one of 2.0004 differ by 0.0004 and count as the same, while 2.002
        /// does not.
        /// </summary>
        private bool AreOffsetSame()
        {
            if (!_lastOffset.HasValue)
            {
                return false;
            }

            return Math.Abs(_viewModelManager.GetSurfaceFromEdgeHeight() - _lastOffset.Value) < 0.001;
        }

        /// <summary>
        /// The order is: build topo points from the highlighted previews, add them to the
        /// topography, record an undo step, refresh the crease previews, remove the previews, then
        /// return to picking.
        /// </summary>
        private void AddPoints()
        {
            IList<ITopoPoint> topoPoints = GetTopoPointsFromHighlighted();

            _topoManager.AddTopoPointsToTopo(topoPoints);
            _undoRedoManager.AddToUndo();
            UpdateCreasesPreview();
            DeleteCurrentPreviews();

            IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Crease previews are rebuilt in their own transaction, and the collector is refreshed
        /// after the commit.
        /// </summary>
        private void UpdateCreasesPreview()
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StatesConstants.UpdateCreasePreviews);
                _creaseManager.UpdatePreviewCreases();
                transaction.Commit();
                _topoPointsCollector.UpdatePoints();
            }
        }

        /// <summary>
        /// Producing the topo points changes the document, so it runs inside its own transaction,
        /// and the collector is refreshed once it has been committed.
        /// </summary>
        private IList<ITopoPoint> GetTopoPointsFromHighlighted()
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StatesConstants.FromEdgeHighlight);
                var points = _edgeCollector.GetTopoPointsFromHighlightedEntities();
                transaction.Commit();
                _topoPointsCollector.UpdatePoints();
                return points;
            }
        }

        /// <summary>
        /// Undo and Redo both set PostAction back to None so the next pass of the loop returns to
        /// picking.
        /// </summary>
        private void UndoPoints()
        {
            _undoRedoManager.UndoLast();
            IoCContainer.CurrentState.PostAction = PostAction.None;
        }
        private void Redo()
        {
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.None;
        }
        /// <summary>
        /// The transaction is opened before picking, so the highlight and delete edits made during
        /// the pick are committed together with the point refresh.
        /// </summary>
        private void SingleSelectionWithTransaction()
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                // Applied before Start so the failure handling options are already in place when
                // the transaction begins.
                SetNoModalMessagesForTransaction(transaction);
                transaction.Start(StatesConstants.HighlightBySurfaceFromEdgeCommand);
                StartSingleSelection();
                _topoPointsCollector.UpdatePoints();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Reads the transaction's failure handling options, assigns them back to it and turns off
        /// forced modal handling on that options object.
        /// </summary>
        private void SetNoModalMessagesForTransaction(Transaction transaction)
        {
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            failureHandlingOptions.SetForcedModalHandling(false);
        }

        /// <summary>
        /// A mode other than the two checked here picks nothing, and the surrounding transaction
        /// commits with only the point refresh.
        /// </summary>
        private void StartSingleSelection()
        {
            SurfaceFromEdgeSelectionMode mode = _viewModelManager.SurfaceFromEdgeGetOption();
            if (mode == SurfaceFromEdgeSelectionMode.CreateSurfaceFromEdge)
            {
                if (_viewModelManager.SurfaceFromEdgeIsChain())
                {
                    SelectEdgeChain();
                }
                else
                {
                    SelectEdge();
                }
            }
            else if (mode == SurfaceFromEdgeSelectionMode.CreateSurfaceFromEdgeForTopo)
            {
                SelectPoint();
            }
        }

        /// <summary>
        /// Toggles a whole chain of curves: when the set next to the picked edge is already
        /// highlighted it is removed, otherwise it is highlighted.
        /// </summary>
        private void SelectEdgeChain()
        {
            Reference edgeRef = null;
            CurveSet highlightedCurves = null;
            try
            {
                // Marks this command as the source of a cancel, so ChangeToChangeModeIsNeeded does
                // not treat it as an escape from the main window.
                IoCContainer.CurrentState.EscSender = EscSender.SurfaceFromEdgeCommand;
                // PickObject either returns a reference or throws, so edgeRef is set after the
                // first pass and the loop ends; a null curve set then makes the method return with
                // no change.
                while (edgeRef == null && highlightedCurves == null)
                {
                    edgeRef = _selection.PickObject(ObjectType.Edge, _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                    highlightedCurves = _edgeCollector.GetNearestCurveSet(edgeRef);
                }
                if (highlightedCurves == null)
                {
                    return;
                }

                if (highlightedCurves.IsHighlighted())
                {
                    UnhighlightSet(highlightedCurves);
                }
                else
                {
                    HighlightSet(highlightedCurves);
                }
            }
            catch (InvalidOperationException)
            {
                // Goes back to the previous view when there is one, and closes the tool window
                // otherwise.
                if (!_viewChangeManager.SetPreviousView())
                {
                    _mainViewModelManager.CloseView();
                }
            }
            catch
            {
                // Every other exception, including Revit's OperationCanceledException raised when
                // the user cancels the pick, can switch the tool back to its start mode.
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Returns early when the cancel came from the main window; otherwise it sets Escape only
        /// when no other action is pending, and since Escape is not handled in StartSelection this
        /// ends the loop in Start.
        /// </summary>
        private void ChangeToChangeModeIsNeeded()
        {
            if (IoCContainer.CurrentState.EscSender.Equals(EscSender.MainWindow))
            {
                return;
            }
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.None))
            {
                IoCContainer.CurrentState.PostAction = PostAction.Escape;
                IoCContainer.CurrentState.MainMode = MainMode.Start;
            }
        }

        /// <summary>
        /// Acts only on curves the collector accepts and that are not already highlighted; for
        /// example, in a set of four with one rejected and one already highlighted, two are
        /// processed.
        /// </summary>
        private void HighlightSet(CurveSet curveSet)
        {
            var highlightedElements = curveSet.HighlightedCurves.Where(x => _topoPointsCollector.CanBeAdded(x));
            var distinct = highlightedElements.Where(x => x.IsHighlighted == false).ToList();
            if (!distinct.Any())
            {
                return;
            }

            // Points and model lines left over from earlier previews of these curves are removed
            // before they are highlighted again.
            var topoPoints = distinct.SelectMany(s => s.ResetAndGetCurrentTopoPoints()).ToList();
            _topoPointsDeleter.Delete(_doc, topoPoints);

            // Ids that are null, invalid or no longer resolve to a live element are dropped, and
            // the remaining ones are deleted in one call.
            var ids = distinct.Select(s => s.GetMainCurveId)
                .Where(x => IsValidId(_doc, x))
                .ToList();
            if (ids.Any())
            {
                _doc.Delete(ids);
            }

            foreach (var highlightedElement in distinct)
            {
                // Each curve is highlighted at the height currently set in the view model.
                highlightedElement.Highlight(_viewModelManager.GetSurfaceFromEdgeHeight());
            }
        }

        private void UnhighlightSet(CurveSet curveSet)
        {
            curveSet.Unhighlight(_doc);
        }

        /// <summary>
        /// Picks by edge and keeps picking until the collector finds a topo point at the picked
        /// location; that point is then toggled.
        /// </summary>
        private void SelectPoint()
        {
            Reference pointRef = null;
            ITopoPoint topoPoint = null;
            try
            {
                IoCContainer.CurrentState.EscSender = EscSender.SurfaceFromEdgeCommand;
                while (topoPoint == null)
                {
                    pointRef = _selection.PickObject(ObjectType.Edge, _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                    topoPoint = _edgeCollector.GetPoint(pointRef.GlobalPoint);
                }

                if (!topoPoint.IsHighlighted)
                {
                    topoPoint.Highlight();
                }
                else
                {
                    // Unhighlighting a point removes it from the document.
                    _topoPointsDeleter.Delete(_doc, new List<ITopoPoint> { topoPoint });
                }
            }
            catch (InvalidOperationException)
            {
                if (!_viewChangeManager.SetPreviousView())
                {
                    _mainViewModelManager.CloseView();
                }
            }
            catch (Exception)
            {
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Toggles a single edge. When it is highlighted, its points and its model line are
        /// deleted; otherwise any old points and line are cleared before it is highlighted at the
        /// current height.
        /// </summary>
        private void SelectEdge()
        {
            IoCContainer.CurrentState.EscSender = EscSender.SurfaceFromEdgeCommand;
            try
            {
                Reference edgeRef = _selection.PickObject(ObjectType.Edge, _filtersFactory.GetSurfaceFromEdgeSelectionFilter(_topoManager.GetTopoId(), _uiDoc));
                HighlightedCurve highlightedCurve = _edgeCollector.GetNearestCurve(edgeRef);

                if (highlightedCurve == null)
                {
                    // No curve found next to the picked edge means nothing is changed on this
                    // pass.
                    return;
                }
                if (highlightedCurve.IsHighlighted)
                {//unhighlight it
                    var topoPointToDelete = highlightedCurve.GetTopoPointsToDelete();
                    var curveElementId = highlightedCurve.GetMainCurveId;

                    _topoPointsDeleter.Delete(_doc, topoPointToDelete);
                    if (IsValidId(_doc, curveElementId))
                    {
                        _doc.Delete(curveElementId);
                    }
                }
                else
                {//highlight it
                    var currentTopoPoints = highlightedCurve.ResetAndGetCurrentTopoPoints().ToList();
                    var existedId = highlightedCurve.GetMainCurveId;

                    _topoPointsDeleter.Delete(_doc, currentTopoPoints);
                    if (IsValidId(_doc, existedId))
                    {//remove model line if existed
                        _doc.Delete(existedId);
                    }

                    highlightedCurve.Highlight(_viewModelManager.GetSurfaceFromEdgeHeight());
                }
            }
            catch (InvalidOperationException)
            {
                if (!_viewChangeManager.SetPreviousView())
                {
                    _mainViewModelManager.CloseView();
                }
            }
            catch (Exception)
            {
                ChangeToChangeModeIsNeeded();
            }
        }

        /// <summary>
        /// Lets callers delete only ids that are not null, not InvalidElementId and that still
        /// resolve to a valid element in the document.
        /// </summary>
        private bool IsValidId(Document doc, ElementId elementId)
        {
            if (elementId == null)
            {
                return false;
            }

            if (elementId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var element = doc.GetElement(elementId);
            if (element == null)
            {
                return false;
            }

            return element.IsValidObject;
        }

        /// <summary>
        /// Binds the session to the active UI document and clears the state from any earlier
        /// session: PostAction goes back to None and the stored height is cleared.
        /// </summary>
        private void SetInitial(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _selection = uiapp.ActiveUIDocument.Selection;
            IoCContainer.CurrentState.PostAction = PostAction.None;
            _lastOffset = null;
            _uiDoc = uiapp.ActiveUIDocument;
        }

        #endregion
    }
    #endregion
}
