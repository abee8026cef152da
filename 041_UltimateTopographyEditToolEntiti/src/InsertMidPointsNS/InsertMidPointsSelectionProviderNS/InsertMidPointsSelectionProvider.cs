/*
 * Runs the Revit interaction for inserting intermediate topography points between two picked
 * points. Start binds the active document, then spins a state machine driven by the shared
 * IoCContainer.CurrentState.PostAction value. Each handler does one step (pick end points, rebuild
 * the preview, wait in a dummy pick, insert, undo or redo) and writes the next state for the loop
 * to read. When the loop ends outside sketch edit mode, a pending preview can still be inserted
 * after a confirmation message, and all preview geometry is then removed in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS
{
    /// <summary>
    /// Holds no state of its own between runs beyond the document handles, so every decision
    /// between steps goes through the shared PostAction value.
    /// </summary>
    internal class InsertMidPointsSelectionProvider : IInsertMidPointsSelectionProvider
    {
        private readonly IInsertMidPointsPreviewCreator _previewCreator;
        private readonly ITopoManager _topoManager;
        private readonly IFamilyInserter _familyInserter;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IViewModelManager _viewModelManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
        private readonly IViewChangeManager _viewChangeManager;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly ICreaseManager _creaseManager;
        private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
        private readonly IFiltersFactory _filtersFactory;
        /// <summary>
        /// _doc, _uidoc and _uiapp are only assigned in SetVariables, so every other method depends
        /// on Start having run first.
        /// </summary>
        private Document _doc;
        private UIDocument _uidoc;
        private UIApplication _uiapp;

        /// <summary>
        /// Takes every collaborator by injection and only stores it; no Revit work is done until
        /// Start.
        /// </summary>
        public InsertMidPointsSelectionProvider(
            IInsertMidPointsPreviewCreator previewCreator,
            ITopoManager topoManager,
            IFamilyInserter familyInserter,
            ITopoPointsCollector topoPointsCollector,
            IViewModelManager viewModelManager,
            IUndoRedoManager undoRedoManager,
            IFinishWithoutInsertMessage finishWithoutInsertMessage,
            IViewChangeManager viewChangeManager,
            IMainViewModelManager mainViewModelManager,
            ICreaseManager creaseManager,
            ICurveDrawerEditSketch curveDrawerEditSketch,
            IFiltersFactory filtersFactory)
        {
            _previewCreator = previewCreator;
            _topoManager = topoManager;
            _filtersFactory = filtersFactory;
            _viewChangeManager = viewChangeManager;
            _mainViewModelManager = mainViewModelManager;
            _familyInserter = familyInserter;
            _undoRedoManager = undoRedoManager;
            _topoPointsCollector = topoPointsCollector;
            _viewModelManager = viewModelManager;
            _creaseManager = creaseManager;
            _curveDrawerEditSketch = curveDrawerEditSketch;
            _finishWithoutInsertMessage = finishWithoutInsertMessage;
        }

        /// <summary>
        /// A return from the loop while the sketch editor is active skips both the insert prompt
        /// and preview cleanup, leaving the preview in place for that mode.
        /// </summary>
        public void Start(UIApplication uiapp)
        {
            SetVariables(uiapp);
            StartMainLoop();

            if (IsInToSketchModeFromUndoRedo())
                return;

            CheckForInsertPreviewPoints();
            DeletePreview();
        }

        private bool IsInToSketchModeFromUndoRedo()
        {
            return _curveDrawerEditSketch.IsInEditSketchMode();
        }

        private void CheckForInsertPreviewPoints()
        {
            // Only a run that ended in WasCompleted can offer to insert; states such as
            // PointHasBeenPicked or MouseIsReleased end the loop without it.
            if (!IoCContainer.CurrentState.PostAction.Equals(PostAction.WasCompleted))
                return;

            // Insertion needs a non-empty preview and the user accepting the message; a refusal
            // falls through to Start, which deletes the preview.
            if (!_previewCreator.GetPoints().Any() ||
                !_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.PreviewPoint))
                return;

            PostAction oldAction = IoCContainer.CurrentState.PostAction;
            IoCContainer.CurrentState.PostAction = oldAction;

            InsertPoints();
        }

        private void SetVariables(UIApplication uiapp)
        {
            _uiapp = uiapp;
            _doc = uiapp.ActiveUIDocument.Document;
            _previewCreator.Init(_doc);
            // Resets the shared state to WasCompleted, a value the switch does not list, so it
            // ends the loop unless another state is set first.
            IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
            _uidoc = uiapp.ActiveUIDocument;
        }

        /// <summary>
        /// Clears the start points, preview topo points and main curve and deletes the preview
        /// points inside one transaction, then refreshes the collector so its cached points match
        /// the model.
        /// </summary>
        private void DeletePreview()
        {
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("UndoChanges");
                _previewCreator.ResetIniPoints();
                _previewCreator.ResetTopoPoints();
                _previewCreator.ResetMainCurve();
                _previewCreator.DeleteTopoPoints();
                _topoPointsCollector.UpdatePoints();
                tr.Commit();
            }
        }

        private void StartMainLoop()
        {
            // MainCreation returns true only for terminal states (PointHasBeenPicked,
            // MouseIsReleased, or any state not listed), so the loop keeps
            // spinning while handlers return false.
            while (!MainCreation()) { }
        }

        /// <summary>
        /// Reads PostAction fresh on each pass, so a handler steers the next pass only by what it
        /// writes there.
        /// </summary>
        private bool MainCreation()
        {
            PostAction action = IoCContainer.CurrentState.PostAction;
            switch (action)
            {
                case PostAction.WasNotCompleted:
                    StartInsertMidPointsPathCreation();
                    return false;
                case PostAction.MouseIsHold:
                    StartFakePicking();
                    return false;
                case PostAction.ValueChanged:
                    ChangePreview();
                    return false;
                case PostAction.StartPicking:
                    InsertPoints();
                    return false;
                // Undo and Redo set WasCompleted before calling the manager, so the loop ends
                // after them unless the manager writes another state.
                case PostAction.Undo:
                    UndoPoints();
                    return false;
                case PostAction.PointHasBeenPicked:
                    return true;
                case PostAction.PreviewChanged:
                    StartFakePicking();
                    return false;
                case PostAction.MouseIsReleased:
                    return true;
                case PostAction.Redo:
                    Redo();
                    return false;
            }

            return true;
        }

        private void Redo()
        {
            IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
            _undoRedoManager.RedoLast();
        }

        /// <summary>
        /// The arc-curve option and a density of 1 are set again on each attempt, so a new path
        /// begins from these settings.
        /// </summary>
        private void StartInsertMidPointsPathCreation()
        {
            IList<XYZ> endPoints;
            
            _viewModelManager.SetInsertMidPointsArcCurve(true);
            endPoints = GetPoints();
            _viewModelManager.SetInsertMidPointsDensity(1);
            
            // With no usable pair, PostAction is left as it was, so while it stays WasNotCompleted
            // the loop asks for points again.
            if (!endPoints.Any())
                return;
            IoCContainer.CurrentState.PostAction = PostAction.ValueChanged;
            _previewCreator.SetIniPoints(endPoints);
        }

        /// <summary>
        /// Yields either exactly two points on existing topography or an empty list; an empty list
        /// from the inserter while the state is WasCompleted also sets MainMode to None.
        /// </summary>
        private IList<XYZ> GetPoints()
        {
            IList<XYZ> endPoints = GetEndPoints();
            if (!endPoints.Any())
            {
                if (IoCContainer.CurrentState.PostAction.Equals(PostAction.WasCompleted))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
                    IoCContainer.CurrentState.MainMode = MainMode.None;
                }
                return new List<XYZ>();
            }
            
            if (!CheckPoints(endPoints))
                return new List<XYZ>();

            IList<XYZ> topoPoints = SubstitutePointsToTopoPoint(endPoints);
            // Requires exactly two matched points; a pair where either point has no topography
            // match at the same plan position is rejected.
            if (topoPoints.Count != 2)
                return new List<XYZ>();

            return topoPoints;
        }

        /// <summary>
        /// Replaces each picked point with the stored topography point found at the same plan
        /// position, so the result carries the surface elevation; points with no match are dropped.
        /// </summary>
        private IList<XYZ> SubstitutePointsToTopoPoint(IList<XYZ> endPoints)
        {
            return endPoints.Select(s =>
                {
                    ITopoPoint topoPoint = _topoPointsCollector.GetTopoPointByPointFlat(s);
                    if (topoPoint == null)
                        return null;
                    return topoPoint.XYZPoint;
                }).Where(x => x != null)
                .ToList();
        }

        /// <summary>
        /// Indexes the second element, so the list must hold at least two points. Both must be
        /// points the collector reports as not addable, and they must lie more than 100 / 304.8 ≈
        /// 0.328 feet (100 mm in Revit's internal feet) apart; for example points 0.2 feet apart
        /// fail.
        /// </summary>
        private bool CheckPoints(IList<XYZ> endPoints)
        {
            XYZ point1 = endPoints.First();
            if (_topoPointsCollector.CanBeAdded(point1))
                return false;
            
            XYZ point2 = endPoints[1];
            if (_topoPointsCollector.CanBeAdded(point2))
                return false;

            double distance = point1.DistanceTo(point2);
            return distance > 100 / 304.8;
        }

        private IList<XYZ> GetEndPoints()
        {
            return _familyInserter.InsertPoints(_uiapp);
        }

        /// <summary>
        /// Success moves to PreviewChanged, whose handler waits in a dummy pick. Failure ends the
        /// loop and removes any partial preview.
        /// </summary>
        private void ChangePreview()
        {
            (int inlineDensity, double minAngle) = _viewModelManager.GetInsertMidPointsProperties();
            if (_previewCreator.Create(inlineDensity, minAngle))
            {
                IoCContainer.CurrentState.PostAction = PostAction.PreviewChanged;
            }
            else
            {
                IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
                DeletePreview();
            }
        }

        private void UndoPoints()
        {
            IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
            _undoRedoManager.UndoLast();
        }

        /// <summary>
        /// The empty selection filter keeps the user from picking anything, so the pick only blocks
        /// Revit and waits for an input event or a cancel.
        /// </summary>
        private void StartFakePicking()
        {
            try
            {
                IoCContainer.CurrentState.SelectionMode = SelectionMode.Pick;
                _uidoc.Selection.PickObject(ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                if (!_viewChangeManager.SetPreviousView())
                    _mainViewModelManager.CloseView();
            }
            catch
            {
                // Any other exception, such as a user cancel, is sorted by the state as read after
                // the pick: PreviewChanged finishes the run and removes the preview, and other
                // states switch selection back to Start.
                if (IoCContainer.CurrentState.PostAction.Equals(PostAction.PreviewChanged))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
                    DeletePreview();
                    return;
                }
                IoCContainer.CurrentState.SelectionMode = SelectionMode.Start;
            }
        }

        /// <summary>
        /// The preview points are read before the preview is reset, since the reset clears them.
        /// The topography is only changed when at least one point can be added. The state always
        /// ends as WasCompleted, so the loop and the post-loop check stop.
        /// </summary>
        private void InsertPoints()
        {
            IList<ITopoPoint> previewPoints = _previewCreator.GetPoints();
            UnhighlightPoints(previewPoints);
            _previewCreator.ResetTopoPoints();
            DeleteMainCurve();
            _previewCreator.ResetIniPoints();
            if (IsPossibleToAddAnyPoint(previewPoints))
            {
                _topoManager.AddTopoPointsToTopo(previewPoints);
                UpdatePreviewCreases();
                // The undo step is recorded after the topography and creases have been updated, so
                // it follows the insert.
                _undoRedoManager.AddToUndo();
            }

            IoCContainer.CurrentState.PostAction = PostAction.WasCompleted;
        }

        /// <summary>
        /// Updates the preview creases and refreshes the collector in the same transaction, so both
        /// see the newly inserted points.
        /// </summary>
        private void UpdatePreviewCreases()
        {
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("UpdatePreviewCreases");
                _creaseManager.UpdatePreviewCreases();
                _topoPointsCollector.UpdatePoints();
                tr.Commit();
            }
        }

        /// <summary>
        /// Returns false for an empty list, so an empty preview never touches the topography.
        /// </summary>
        private bool IsPossibleToAddAnyPoint(IList<ITopoPoint> topoPoints)
        {
            return topoPoints.Any(x => _topoPointsCollector.CanBeAdded(x));
        }

        /// <summary>
        /// Clears highlighting on every preview point before they are reset or inserted, then
        /// refreshes the collector.
        /// </summary>
        private void UnhighlightPoints(IList<ITopoPoint> topoPoints)
        {
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("UpdatePreviewCreases");
                foreach (ITopoPoint topoPoint in topoPoints)
                    topoPoint.Unhighlight();
                tr.Commit();
                _topoPointsCollector.UpdatePoints();
            }
        }

        /// <summary>
        /// Removes only the preview's main curve and refreshes the collector; the start points are
        /// reset separately by the caller.
        /// </summary>
        private void DeleteMainCurve()
        {
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("DeleteMainCurve");
                _previewCreator.ResetMainCurve();
                _topoPointsCollector.UpdatePoints();
                tr.Commit();
            }
        }
    }
}
