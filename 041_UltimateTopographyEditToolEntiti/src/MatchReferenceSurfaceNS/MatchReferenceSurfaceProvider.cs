/*
 * Runs an interactive Revit loop in which the user picks reference-surface points and then inserts
 * them into the current topography, either replacing it or merging with it. Start stores the
 * active document and sets PostAction to MatchSurfaceElevation. Each pass of the loop reads
 * PostAction from IoCContainer.CurrentState and dispatches to picking, insertion, undo, redo or a
 * preview refresh. A handler returning false keeps the loop running and true ends it, and most
 * handlers set PostAction back to MatchSurfaceElevation so the next pass picks again. Model edits
 * run inside Revit transactions, each followed by a refresh of the temporary points storage.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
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
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS
{
    /// <summary>
    /// Collaborators arrive through the constructor, while the document and initial ids are only
    /// known once Start runs.
    /// </summary>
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

        public MatchReferenceSurfaceProvider(IUndoRedoManager undoRedoManager,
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
            _currentState = currentState;
            _filtersFactory = filtersFactory;
            _referenceSurfaceManager = referenceSurfaceManager;
            _finishWithoutInsertMessage = finishWithoutInsertMessage;
            _viewModelManager = viewModelManager;
            _topoManager = topoManager;
            _topoPointsCollector = topoPointsCollector;
            _creaseManager = creaseManager;
            _curveDrawerEditSketch = curveDrawerEditSketch;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// These stay null until InitIniState fills them, so the public GetPoints needs Start to
        /// have run first, because its transaction is built on _doc.
        /// </summary>
        private UIDocument? _uiDoc;
        private Document? _doc;
        private IList<ElementId>? _initialIds;

        /// <summary>
        /// The returned pair is always (false, false), since StartSelectionLoop returns nothing
        /// else.
        /// </summary>
        public (bool, bool) Start(UIApplication uiApp, IList<ElementId>? initialIds)
        {
            InitIniState(uiApp, initialIds);
            var output = StartSelectionLoop();
            return output;
        }

        private void InitIniState(UIApplication uiApp, IList<ElementId>? initialIds)
        {
            _uiDoc = uiApp.ActiveUIDocument;
            _initialIds = initialIds;
            _doc = uiApp.ActiveUIDocument.Document;

            // Setting MatchSurfaceElevation makes the first pass go straight to picking, and
            // resetting EscSender clears an Esc left over from an earlier run that would otherwise
            // end the loop at once.
            IoCContainer.CurrentState.PostAction = PostAction.MatchSurfaceElevation;
            IoCContainer.CurrentState.EscSender = EscSender.None;
        }

        private (bool, bool) StartSelectionLoop()
        {
            // The loop repeats until a single pass reports that it is finished by returning true.
            while (true)
                if (StartSingleLoop())
                {
                    break;
                }

            // Closing work is skipped in Create mode and when undo or redo has put the tool into
            // edit-sketch mode.
            if (!_currentState.StartMode.Equals(StartMode.Create)
                && !IsInToSketchModeFromUndoRedo())
            {
                CheckForMatchSelectedReferencePoints();
                FullUnhighlightElements();
            }

            return (false, false);
        }

        private bool IsInToSketchModeFromUndoRedo()
        {
            var isInToSketchModeFromUndoRedo = _curveDrawerEditSketch.IsInEditSketchMode();
            return isInToSketchModeFromUndoRedo;
        }

        private void CheckForMatchSelectedReferencePoints()
        {
            // The method returns early when no action is pending, when nothing is highlighted, or
            // when the user declines the finish-without-insert message.
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.None))
                return;
            if (!_referenceSurfaceManager.IsSomethingHighlighted())
                return;
            if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.ReferenceSurfacePoint))
                return;

            // InsertPoints sets PostAction to MatchSurfaceElevation, so the value from before the
            // call is saved and restored to keep the exit state, for example Exit, intact.
            var postAction = IoCContainer.CurrentState.PostAction;
            InsertPoints();
            IoCContainer.CurrentState.PostAction = postAction;
        }

        private void FullUnhighlightElements()
        {
            using var tr = new Transaction(_doc);
            tr.Start("Combine box > Unhighlight elems");
            _referenceSurfaceManager.UnhighlightCurrent();
            _temporaryPointsStorage.UpdateAll();
            tr.Commit();
            // The view model's point count is reset only after the transaction commits.
            _viewModelManager.SetMatchReferenceSurfacePointsCount(0);
        }

        private bool StartSingleLoop()
        {
            // The loop ends when Esc came from the classic window or when the main window is no
            // longer active.
            if (IoCContainer.CurrentState.EscSender.Equals(EscSender.WindowClassic))
            {
                return true;
            }

            if (!IoCContainer.CurrentState.IsMainWindowActive)
            {
                return true;
            }

            var postAction = IoCContainer.CurrentState.PostAction;
            // Any PostAction not listed here, such as None, Finish or Exit, falls through and ends
            // the loop.
            switch (postAction)
            {
                case PostAction.MatchSurfaceElevation:
                    return SelectReferenceSurfaceToposolid();
                case PostAction.Insert:
                    return InsertPoints();
                case PostAction.inDelete:
                    return UndoPoints();
                case PostAction.Redo:
                    return Redo();
                case PostAction.ChangePreview:
                    return MatchSurfaceChangePreview();
            }

            return true;
        }


        private bool MatchSurfaceChangePreview()
        {
            var offset = 0.0;
            using var tr = new Transaction(_doc);
            tr.Start("Combine box > Match Surface Change Preview");

            // The offset is read again from the view model and applied to the points that are
            // already highlighted, so the preview follows the current offset.
            offset = _viewModelManager.GetMatchReferenceSurfaceOffset();
            _referenceSurfaceManager.ChangeElevation(offset);
            _temporaryPointsStorage.UpdateAll();

            tr.Commit();

            _currentState.PostAction = PostAction.MatchSurfaceElevation;
            return false;
        }

        private bool InsertPoints()
        {
            // Points are taken as clones before anything is deleted. After insertion the highlight
            // is cleared, creases are refreshed, and one undo step is recorded last so that it
            // covers the finished edit.
            var points = GetPoints(true);

            InsertNewPoints(points);
            FullUnhighlightElements();
            UpdatePreviewCreases();
            _currentState.PostAction = PostAction.MatchSurfaceElevation;
            _undoRedoManager.AddToUndo();
            return false;
        }

        private void UpdatePreviewCreases()
        {
            using var tr = new Transaction(_doc);
            tr.Start("Combine box > Insert Points");
            _creaseManager.UpdatePreviewCreases();
            _temporaryPointsStorage.UpdateAll();
            tr.Commit();
        }

        /// <summary>
        /// When clone is true, retrieval runs inside a transaction and temporary storage is
        /// refreshed after it commits. When clone is false, the transaction is never started and is
        /// simply disposed.
        /// </summary>
        public IList<ITopoPoint> GetPoints(bool clone)
        {
            using var tr = new Transaction(_doc);
            if (clone)
                tr.Start("Test for external");
            var server = _referenceSurfaceManager.GetHighlightedReferenceSurfacePoints(clone);
            if (clone)
            {
                tr.Commit();
                _temporaryPointsStorage.UpdateAll();
            }

            return server;
        }

        private void InsertNewPoints(IList<ITopoPoint> points)
        {
            var matchReferenceSurfaceType = _viewModelManager.GetMatchReferenceSurfaceInsertionType();
            switch (matchReferenceSurfaceType)
            {
                case MatchReferenceSurfaceType.Exclusive:
                    ReplacePoints(points);
                    break;
                case MatchReferenceSurfaceType.Combine:
                    CombinePoints(points);
                    break;
                default:
                    // Any insertion type other than Exclusive or Combine throws, so a new enum
                    // value needs its own case here.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void ReplacePoints(IList<ITopoPoint> points)
        {
            // The order matters: the topography is deleted with its points, the collector is
            // emptied, and only then is a new topography built from the picked points alone.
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
            using var tr = new Transaction(_doc);
            tr.Start("Combine box > Unhighlight elems");
            _topoPointsCollector.RemoveAll();
            _temporaryPointsStorage.UpdateAll();
            tr.Commit();
        }

        private void DeleteCurrentTopo()
        {
            _topoManager.DeleteTopoithAllTopoPoints();
        }

        private void CombinePoints(IList<ITopoPoint> points)
        {
            var pointsToPaste = GetPointsToPaste(points);
            _topoManager.AddTopoPointsToTopo(pointsToPaste);
        }

        private IList<ITopoPoint> GetPointsToPaste(IList<ITopoPoint> points)
        {
            // Only points the collector accepts are kept. For example, if 5 are picked and
            // CanBeAdded rejects 2, then 3 are added.
            var output = points.Where(p => _topoPointsCollector.CanBeAdded(p)).ToList();
            return output;
        }

        private bool SelectReferenceSurfaceToposolid()
        {
            var output = false;
            // EscSender is cleared before picking so the catch block can tell whether an Esc was
            // recorded while the pick was pending.
            _currentState.EscSender = EscSender.None;
            var message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey
                .Unity_MatchReferenceSurface_Point_Selection);
            try
            {
                // PickObject throws when the pick is cancelled or interrupted, and the catch block
                // below then decides whether the loop continues. The filter is built from the
                // initial ids passed to Start.
                var reference = _uiDoc.Selection.PickObject(ObjectType.Element,
                    _filtersFactory.GetExternalPointsSelectionFilter(_initialIds), message);
                ProceedReference(reference);
            }
            catch
            {
                // In Create mode with no Esc recorded, the loop continues. Otherwise the branches
                // are checked in order: any recorded Esc continues so the next pass can test it,
                // None or Finish end the loop, Redo or inDelete continue so the next pass
                // dispatches to them, and anything else sets Exit and the Default main mode and
                // ends the loop.
                if (_currentState.EscSender.Equals(EscSender.None) && _currentState.StartMode.Equals(StartMode.Create))
                {
                    output = false;
                }
                else if (!_currentState.EscSender.Equals(EscSender.None))
                {
                    output = false;
                }
                else if (_currentState.PostAction.Equals(PostAction.None)
                         || _currentState.PostAction.Equals(PostAction.Finish))
                {
                    output = true;
                }
                else if (_currentState.PostAction.Equals(PostAction.Redo)
                         || _currentState.PostAction.Equals(PostAction.inDelete))
                {
                    output = false;
                }
                else
                {
                    _currentState.PostAction = PostAction.Exit;
                    _currentState.MainMode = MainMode.Default;
                    output = true;
                }
            }

            return output;
        }

        private void ProceedReference(Reference reference)
        {
            // The offset is passed together with the picked reference, and the highlighted count
            // is read before commit so the view model shows the total after this pick.
            var offset = 0.0;
            var pointsCount = 0;
            using var tr = new Transaction(_doc);
            tr.Start("Combine box > Add point to selection");
            offset = _viewModelManager.GetMatchReferenceSurfaceOffset();
            _referenceSurfaceManager.Proceed(reference, offset);
            _temporaryPointsStorage.UpdateAll();

            pointsCount = _referenceSurfaceManager.GetHighlightedReferenceSurfacePointsCount();
            tr.Commit();

            _viewModelManager.SetMatchReferenceSurfacePointsCount(pointsCount);
        }

        private bool Redo()
        {
            // Highlighting is cleared and the count reset before the redo is replayed, and then
            // PostAction goes back to picking.
            FullUnhighlightElements();
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.MatchSurfaceElevation;

            return false;
        }

        private bool UndoPoints()
        {
            // This mirrors Redo: highlighting is cleared first, the last undo step is reverted,
            // and picking resumes on the next pass.
            FullUnhighlightElements();
            _undoRedoManager.UndoLast();
            IoCContainer.CurrentState.PostAction = PostAction.MatchSurfaceElevation;

            return false;
        }
    }
}
