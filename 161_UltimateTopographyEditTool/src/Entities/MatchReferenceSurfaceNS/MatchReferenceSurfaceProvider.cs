/*
 * Runs an interactive Revit loop in which the user picks a reference surface element, previews its
 * points at an adjustable offset, and then inserts those points into the current topography,
 * either replacing it or appending to it. Start stores the UI document and initial ids, then
 * repeats StartSingleLoop until a handler returns true. Each pass dispatches on the shared
 * PostAction, which the UI can set to undo, redo, insert, change the offset or pick again.
 * Highlighting, elevation changes and point removal each open their own short Transaction and then
 * refresh the temporary point graphics with UpdateAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class MatchReferenceSurfaceProvider : IMatchReferenceSurfaceProvider
    {
        
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ICurrentState _currentState;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IReferenceSurfaceManager _referenceSurfaceManager;
        private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
        private readonly IViewModelManager _viewModelManager;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ICreaseManager _creaseManager;
        private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        /// <summary>
        /// These three fields are only assigned in InitIniState, so Start must run before any other
        /// member that reads them.
        /// </summary>
        private UIDocument _uiDoc;
        private Document? _doc;
        private IList<ElementId> _initialIds;
        public MatchReferenceSurfaceProvider(
            IUndoRedoManager undoRedoManager,
            ICurrentState currentState,
            IFiltersFactory filtersFactory,
            IReferenceSurfaceManager referenceSurfaceManager,
            IFinishWithoutInsertMessage finishWithoutInsertMessage,
            IViewModelManager viewModelManager,
            ITopoManager topoManager,
            ITopoPointsCollector topoPointsCollector,
            ICreaseManager creaseManager,
            ICurveDrawerEditSketch curveDrawerEditSketch,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _undoRedoManager = undoRedoManager;
            _topoManager = topoManager;
            _currentState = currentState;
            _filtersFactory = filtersFactory;
            _topoPointsCollector = topoPointsCollector;
            _curveDrawerEditSketch = curveDrawerEditSketch;
            _viewModelManager = viewModelManager;
            _temporaryPointsStorage = temporaryPointsStorage;
            _creaseManager = creaseManager;
            _finishWithoutInsertMessage = finishWithoutInsertMessage;
            _referenceSurfaceManager = referenceSurfaceManager;
        }

        /// <summary>
        /// Both flags are always false, because StartSelectionLoop returns (false, false) on every
        /// path.
        /// </summary>
        public (bool, bool) Start(UIApplication uiApp, IList<ElementId> initialIds)
        {
            InitIniState(uiApp, initialIds);
            return StartSelectionLoop();
        }

        private void InitIniState(UIApplication uiApp, IList<ElementId> initialIds)
        {
            _uiDoc = uiApp.ActiveUIDocument;
            _doc = uiApp.ActiveUIDocument.Document;
            _initialIds = initialIds;
            // Resets EscSender so an End left over from an earlier session cannot stop the loop at
            // once. Setting PostAction to EditSketch makes the first pass go to picking.
            IoCContainer.CurrentState.EscSender = EscSender.Nothing;
            IoCContainer.CurrentState.PostAction = PostAction.EditSketch;
        }

        private (bool, bool) StartSelectionLoop()
        {
            // Handlers return false to ask for another pass and true to end the loop.
            do
            { } while (!StartSingleLoop());

            // When the loop ends outside SelectMatchPoints start mode and outside sketch edit
            // mode, the user may be offered an insert of the still-highlighted points, and then
            // all highlights are cleared.
            var isMatchSelectedReferenceSurfaceStart = _currentState.StartMode.Equals(StartMode.SelectMatchPoints);
            if (!isMatchSelectedReferenceSurfaceStart && !IsInToSketchModeFromUndoRedo())
            {
                CheckForMatchSelectedReferencePoints();
                FullUnhighlightElements();
            }
            return (false, false);
        }

        private bool IsInToSketchModeFromUndoRedo()
        {
            return _curveDrawerEditSketch.IsInEditSketchMode();
        }

        private void CheckForMatchSelectedReferencePoints()
        {
            // Returns early when PostAction is Nothing, when nothing is highlighted, or when the
            // user declines the finish-without-insert message.
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Nothing))
                return;

            if (!_referenceSurfaceManager.IsSomethingHighlighted())
                return;

            if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.Toposolid))
                return;

            // InsertPoints always sets PostAction to EditSketch, so the value that ended the loop
            // is saved here and restored afterwards.
            var tempPostAction = IoCContainer.CurrentState.PostAction;
            InsertPoints();

            IoCContainer.CurrentState.PostAction = tempPostAction;
        }

        private void FullUnhighlightElements()
        {
            // Clears the reference surface highlight and resets the shown point count to 0.
            using var tr = new Transaction(_doc, "Full Unhighlight Elements");
            tr.Start();
            _referenceSurfaceManager.UnhighlightCurrent();
            _viewModelManager.SetMatchReferenceSurfacePointsCount(0);
            tr.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        private bool StartSingleLoop()
        {
            // The loop ends when Esc reports End or when the main window is no longer active.
            if (IoCContainer.CurrentState.EscSender.Equals(EscSender.End))
                return true;

            if (!IoCContainer.CurrentState.IsMainWindowActive)
                return true;

            switch (IoCContainer.CurrentState.PostAction)
            {
                case PostAction.Undo:
                    return UndoPoints();
                case PostAction.InsertPoints:
                    return InsertPoints();
                case PostAction.Redo:
                    return Redo();
                case PostAction.EditSketch:
                    return SelectReferenceSurfaceToposolid();
                case PostAction.MatchSelectedReferenceSurfaceChange:
                    return MatchSurfaceChangePreview();
            }

            // Any PostAction not listed above, such as ReturnToMain, Close or Nothing, ends the
            // loop.
            return true;
        }

        private bool MatchSurfaceChangePreview()
        {
            using var tr = new Transaction(_doc, "Match Surface Change Preview");
            tr.Start();
            // Reapplies the offset currently set in the view model to the highlighted surface as a
            // live preview.
            var offset = _viewModelManager.GetMatchReferenceSurfaceOffset();
            _referenceSurfaceManager.ChangeElevation(offset);
            tr.Commit();
            _temporaryPointsStorage.UpdateAll();
            // Switching back to EditSketch makes the next pass return to picking.
            _currentState.PostAction = PostAction.EditSketch;
            return false;
        }

        private bool InsertPoints()
        {
            // Points are read, as clones, before the highlight is cleared, because
            // FullUnhighlightElements removes the highlight they come from.
            var points = GetPoints(true);
            FullUnhighlightElements();
            InsertNewPoints(points);
            UpdatePreviewCreases();
            // The undo step is registered only after the insertion and the crease update have both
            // finished.
            _undoRedoManager.AddToUndo();
            _currentState.PostAction = PostAction.EditSketch;
            return false;
        }

        private void UpdatePreviewCreases()
        {
            using var tr = new Transaction(_doc, "Update Preview Creases");
            tr.Start();
            _creaseManager.UpdatePreviewCreases();
            tr.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        public IList<ITopoPoint> GetPoints(bool clone)
        {
            // A transaction is started only when cloning. With clone false nothing may modify the
            // document, because Revit rejects changes made outside an open transaction.
            using var tr = new Transaction(_doc);
            if (clone)
                tr.Start("Match Get Points");

            var points = _referenceSurfaceManager.GetHighlightedReferenceSurfacePoints(clone);

            if (clone)
            {
                tr.Commit();
                _temporaryPointsStorage.UpdateAll();
            }

            return points;
        }

        private void InsertNewPoints(IList<ITopoPoint> points)
        {
            // Any insertion type other than replacement or append throws
            // ArgumentOutOfRangeException.
            var type = _viewModelManager.GetMatchReferenceSurfaceInsertionType();
            switch (type)
            {
                case MatchReferenceSurfaceType.NewPointsReplacement:
                    ReplacePoints(points);
                    break;
                case MatchReferenceSurfaceType.Append:
                    CombinePoints(points);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ReplacePoints(IList<ITopoPoint> points)
        {
            // The order matters here: the current topography is deleted first, then the collected
            // points are removed, and only then is a new topography built from the picked points.
            DeleteCurrentTopo();
            DeleteAllPoints();
            CreateNewTopo(points);
        }

        private void CreateNewTopo(IList<ITopoPoint> points)
        {
            _topoManager.AddTopoPointsToTopo(points);
        }

        private void DeleteAllPoints()
        {
            using var tr = new Transaction(_doc, "Match Delete All Points");
            tr.Start();
            _topoPointsCollector.RemoveAll();
            tr.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        private void DeleteCurrentTopo()
        {
            _topoManager.DeleteTopoithAllTopoPoints();
        }

        private void CombinePoints(IList<ITopoPoint> points)
        {
            // Append keeps only the points the collector accepts. For example, if 10 points are
            // picked and CanBeAdded rejects 3, then 7 are added.
            var pointsToAdd = GetPointsToPaste(points);
            _topoManager.AddTopoPointsToTopo(pointsToAdd);            
        }

        private IList<ITopoPoint> GetPointsToPaste(IList<ITopoPoint> points)
        {
            return points
                .Where(_topoPointsCollector.CanBeAdded)
                .ToList();
        }

        private bool SelectReferenceSurfaceToposolid()
        {
            var isInsert = false;
            // EscSender is reset before picking so that the catch block can tell whether an Esc
            // handler set it during the pick.
            _currentState.EscSender = EscSender.Nothing;
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var statusBarMessage = multiLangManager.GetValue(MultiLangKey.SelectReferenceSurfaceMessage);
            Reference reference;
            try
            {
                // PickObject throws when the pick is cancelled or interrupted. The filter is built
                // from the initial ids passed to Start.
                reference = _uiDoc.Selection.PickObject(ObjectType.Element,
                    _filtersFactory.GetExternalPointsSelectionFilter(_initialIds),
                    statusBarMessage);
                ProceedReference(reference);
            }
            catch
            {
                // Cancelled pick, first case: if no Esc sender is set and the tool was started in
                // SelectMatchPoints mode, it returns false, so the loop simply asks for another
                // pick.
                if (_currentState.EscSender.Equals(EscSender.Nothing)
                    && _currentState.StartMode.Equals(StartMode.SelectMatchPoints))
                    return false;

                // Any Esc sender that is set also returns false. The next pass then ends at the
                // End check if that sender is End.
                if (!_currentState.EscSender.Equals(EscSender.Nothing))
                    return false;

                // Reaching this point means no Esc sender is set and the start mode is not
                // SelectMatchPoints. Nothing or Close ends the loop.
                if (_currentState.PostAction.Equals(PostAction.Nothing)
                    || _currentState.PostAction.Equals(PostAction.Close))
                    return true;

                // Undo and Redo return false so that the next pass dispatches them through
                // StartSingleLoop.
                if (_currentState.PostAction.Equals(PostAction.Redo)
                    || _currentState.PostAction.Equals(PostAction.Undo))
                    return false;

                // Any other PostAction hands control back to the main screen in Start mode and
                // ends the loop.
                _currentState.PostAction = PostAction.ReturnToMain;
                _currentState.MainMode = MainMode.Start;
                isInsert = true;
            }

            return isInsert;
        }

        private void ProceedReference(Reference reference)
        {
            // Highlights the points of the picked reference at the current offset, then shows how
            // many points are highlighted in the view model.
            using var tr = new Transaction(_doc, "Get Selected Match Points");
            tr.Start();
            var offset = _viewModelManager.GetMatchReferenceSurfaceOffset();
            _referenceSurfaceManager.Proceed(reference, offset);
            var points = _referenceSurfaceManager.GetHighlightedReferenceSurfacePointsCount();
            _viewModelManager.SetMatchReferenceSurfacePointsCount(points);
            tr.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        private bool Redo()
        {
            // Clears the highlight before redoing and resets PostAction to EditSketch, so after
            // the redo the loop goes back to picking.
            FullUnhighlightElements();
            IoCContainer.CurrentState.PostAction = PostAction.EditSketch;
            _undoRedoManager.RedoLast();
            return false;
        }

        private bool UndoPoints()
        {
            // Mirrors Redo: it unhighlights, resets PostAction to EditSketch, then undoes the last
            // recorded step.
            FullUnhighlightElements();
            IoCContainer.CurrentState.PostAction = PostAction.EditSketch;
            _undoRedoManager.UndoLast();
            return false;
        }
    }
}
