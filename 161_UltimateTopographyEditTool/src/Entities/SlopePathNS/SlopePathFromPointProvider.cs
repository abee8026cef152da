/*
 * Runs an interactive Revit command that builds a slope path between two picked points, previews
 * it, and adds the preview's mid points to a topography. Control is a loop over the shared
 * IoCContainer.CurrentState.PostAction value: each handler does one step and sets the next action,
 * and other code can also change that value while this code waits in a pick. Start must run first,
 * because it stores the document handles and sets the action to New. When the loop ends, the user
 * may be asked whether to insert the pending preview points, and then the preview is removed,
 * unless edit-sketch mode is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SlopePathNS
{
    /// <summary>
    /// Holds the document handles only between Start and the end of that call; every other method
    /// relies on SetVariables having run.
    /// </summary>
    internal class SlopePathFromPointProvider : ISlopePathFromPointProvider
    {
        private readonly ISlopePathPreviewCreator _previewCreator;
        private readonly IFamilyInserter _familyInserter;
        private readonly IViewModelManager _viewModelManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ITopoManager _topoManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
        private readonly IViewChangeManager _viewChangeManager;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly ICreaseManager _creaseManager;
        private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IFiltersFactory _filtersFactory;
        /// <summary>
        /// Null until SetVariables runs; every Transaction here is opened on this document.
        /// </summary>
        private Document _doc;
        private UIApplication _uiapp;
        private UIDocument _uidoc;

        public SlopePathFromPointProvider(ISlopePathPreviewCreator previewCreator,
            IFamilyInserter familyInserter, 
            IViewModelManager viewModelManager,
            ITopoPointsCollector topoPointsCollector,
            ITopoManager topoManager,
            IUndoRedoManager undoRedoManager,
            IFinishWithoutInsertMessage finishWithoutInsertMessage,
            IViewChangeManager viewChangeManager, 
            IMainViewModelManager mainViewModelManager,
            ICreaseManager creaseManager,
            ICurveDrawerEditSketch curveDrawerEditSketch,
            ITemporaryPointsStorage temporaryPointsStorage,
            IFiltersFactory filtersFactory)
        {
            _previewCreator = previewCreator;
            _familyInserter = familyInserter;
            _viewModelManager = viewModelManager;
            _topoPointsCollector = topoPointsCollector;
            _topoManager = topoManager;
            _undoRedoManager = undoRedoManager;
            _finishWithoutInsertMessage = finishWithoutInsertMessage;
            _viewChangeManager = viewChangeManager;
            _mainViewModelManager = mainViewModelManager;
            _creaseManager = creaseManager;
            _curveDrawerEditSketch = curveDrawerEditSketch;
            _temporaryPointsStorage = temporaryPointsStorage;
            _filtersFactory = filtersFactory;
        }

        public void Start(UIApplication uiapp)
        {
            SetVariables(uiapp);
            StartMainLoop();
            // In edit-sketch mode the method returns here, so neither the insert prompt nor
            // DeletePreview runs and the preview stays in place.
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
            // Stop ends without the prompt, so pending points are dropped; the prompt also needs
            // at least one mid point.
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Stop))
                return;
            if (!_previewCreator.GetMidPoints().Any())
                return;
            if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.SlopePath))
                return;
            // InsertPoints always sets the action to New, so the value that ended the loop is
            // saved and put back afterwards.
            var postActionBeforeInsert = IoCContainer.CurrentState.PostAction;
            InsertPoints();
            IoCContainer.CurrentState.PostAction = postActionBeforeInsert;
        }
        private void DeletePreview()
        {
            // One transaction clears the main curve, then the preview points, refreshes temporary
            // graphics, and then deletes the preview topo points.
            using (var trans = new Transaction(_doc))
            {
                trans.Start(Properties.ReferenceResources.Singleton_DeletePreviewStrArg7);
                _previewCreator.ResetMainCurve();
                _previewCreator.ResetTopoPoints();
                _temporaryPointsStorage.UpdateAll();
                _previewCreator.DeleteTopoPoints();
                trans.Commit();
            }
        }
        private void StartMainLoop()
        {
            // Each MainCreation call performs one state step; the loop exits only when it returns
            // true.
            while (!MainCreation()) 
            { }
        }
        private void SetVariables(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _uidoc = uiapp.ActiveUIDocument;
            _previewCreator.Init(_doc);
            _uiapp = uiapp;
            IoCContainer.CurrentState.PostAction = PostAction.New;
        }
        private bool MainCreation()
        {
            // Stop and any action without a case here, such as FamilyCanceled set by GetPoints,
            // end the loop; each handled case returns false so the loop runs again.
            switch (IoCContainer.CurrentState.PostAction)
            {
                case PostAction.New:
                    StartSlopePathCreation();
                    break;
                case PostAction.Stop:
                    return true;
                case PostAction.FakePicking:
                    StartFakePicking();
                    break;
                case PostAction.Preview:
                    ChangePreview();
                    break;
                case PostAction.Insert:
                    InsertPoints();
                    break;
                case PostAction.Undo:
                    UndoPoints();
                    break;
                case PostAction.Redo:
                    Redo();
                    break;
                default:
                    return true;
            }
            return false;
        }
        private void Redo()
        {
            // The action is set to New before redoing, so the next loop step starts a fresh path.
            IoCContainer.CurrentState.PostAction = PostAction.New;
            _undoRedoManager.RedoLast();
        }
        private void UndoPoints()
        {
            IoCContainer.CurrentState.PostAction = PostAction.New;
            _undoRedoManager.UndoLast();
        }
        private void InsertPoints()
        {
            // The mid points come from the current preview and are the only points sent to the
            // topography.
            var topoPoints = _previewCreator.GetMidPoints();
            UnhighlightPoints(topoPoints);
            DeleteMainCurve();
            // If no mid point passes CanBeAdded, nothing is added and no undo step is recorded,
            // but the highlight and main curve are still cleared.
            if (CheckIsAnyPointCanBeAdded(topoPoints))
            {
                // The preview's point list is reset before the points are added to the topography;
                // crease previews are then rebuilt and an undo step is recorded.
                _previewCreator.ResetTopoPoints();
                _topoManager.AddTopoPointsToTopo(topoPoints);
                RebasePreviewCreases();
                _undoRedoManager.AddToUndo(); 
            }
            IoCContainer.CurrentState.PostAction = PostAction.New;
        }
        private void RebasePreviewCreases()
        {
            using (Transaction trans = new Transaction(_doc))
            {
                trans.Start(Properties.ReferenceResources.Singleton_DeletePreviewStrArg7);
                _temporaryPointsStorage.UpdateAll();
                _creaseManager.UpdatePreviewCreases();
                trans.Commit();
            }
        }
        private bool CheckIsAnyPointCanBeAdded(IList<ITopoPoint> topoPoints)
        {
            // An empty list gives false.
            return topoPoints.Any(x => _topoPointsCollector.CanBeAdded(x));
        }
        private void UnhighlightPoints(IList<ITopoPoint> topoPoints)
        {
            using (Transaction trans = new Transaction(_doc))
            {
                trans.Start(Properties.ReferenceResources.Singleton_DeletePreviewStrArg7);

                foreach (var item in topoPoints)
                {
                    item.Unhighlight();
                }
                trans.Commit();
                // Temporary graphics are refreshed only after the unhighlight changes are
                // committed.
                _temporaryPointsStorage.UpdateAll();
            }
        }
        private void DeleteMainCurve()
        {
            using (var trans = new Transaction(_doc))
            {
                trans.Start(Properties.ReferenceResources.Singleton_DeletePreviewStrArg7);
                _temporaryPointsStorage.UpdateAll();
                trans.Commit();
                // The main curve is reset after the commit, outside the transaction.
                _previewCreator.ResetMainCurve();
            }
        }
        private void ChangePreview()
        {
            _previewCreator.CreateLinePreview();
            // FakePicking makes the next loop step wait in a pick while the preview is shown.
            IoCContainer.CurrentState.PostAction = PostAction.FakePicking;
        }
        private void StartFakePicking()
        {
            try
            {
                IoCContainer.CurrentState.SelectionMode = SelectionMode.FamilyInserter;
                // If the pick returns normally, the action stays FakePicking and the loop starts
                // another pick. The catch blocks decide what follows when it throws.
                _uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Revit's InvalidOperationException leads to restoring the previous view, or to
                // closing the main view if that fails. The action is left unchanged here.
                if (!_viewChangeManager.SetPreviousView())
                {
                    _mainViewModelManager.CloseView();
                }
            }
            catch
            {
                // An action still equal to FakePicking means nothing else was requested during the
                // pick, so the preview and fields are discarded and creation restarts. An action
                // changed elsewhere, such as Insert or Undo, is kept for the loop to run.
                if (IoCContainer.CurrentState.PostAction.Equals(PostAction.FakePicking))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.New;
                    ResetSlopeAndElevations();
                    DeletePreview();
                }
                IoCContainer.CurrentState.SelectionMode = SelectionMode.CommonSelector;
            }
        }
        private void ResetSlopeAndElevations()
        {
            _viewModelManager.SlopePathResetFields();
        }
        private void StartSlopePathCreation()
        {
            // Slope and elevation fields are cleared before each new pick, so a cancelled attempt
            // leaves none of the old values.
            ResetSlopeAndElevations();
            var points = GetPoints();
            // On empty points the action is left as GetPoints set it: New repeats the pick, and
            // FamilyCanceled ends the loop.
            if (!points.Any())
            {
                return;
            }
            IoCContainer.CurrentState.PostAction = PostAction.Preview;
            // Only valid points reach here: fields and preview start from the substituted first
            // point and the picked second point.
            _viewModelManager.SlopePathSetFields(points);
            _previewCreator.SetIniPoints(points);
        }
        private IList<XYZ> GetPoints()
        {
            var endPoints = GetEndPoints();
            if (!endPoints.Any())
            {
                // An empty result with the action no longer New means something else changed it,
                // and that value is kept.
                if (!IoCContainer.CurrentState.PostAction.Equals(PostAction.New))
                    return new List<XYZ>();
                // FamilyCanceled has no case in MainCreation, so the loop ends; MainMode goes back
                // to Start.
                IoCContainer.CurrentState.PostAction = PostAction.FamilyCanceled;
                IoCContainer.CurrentState.MainMode = MainMode.Start;
                return new List<XYZ>();
            }
            // Rejected points return an empty list with the action still New, so the user is asked
            // to pick again.
            if (!CheckPoints(endPoints))
                return new List<XYZ>();
            return SubstituteFirstPointToTopoPoint(endPoints);
        }
        private IList<XYZ> SubstituteFirstPointToTopoPoint(IList<XYZ> endPoints)
        {
            // The first point is replaced by the XYZ of the topo point that
            // GetTopoPointByPointFlat finds for it. If none is found, the result is empty. The
            // second point is kept as picked.
            var firstPoint = _topoPointsCollector.GetTopoPointByPointFlat(endPoints.First())?.XYZPoint;
            if (firstPoint is null)
                return new List<XYZ>();
            return new List<XYZ>() { firstPoint, endPoints[1] };
        }
        private bool CheckPoints(IList<XYZ> endPoints)
        {
            // The first point must fail CanBeAdded and the second must pass it. For example,
            // (0,0,0) to (10,10,0) is about 14.14 apart and is rejected, while (0,20,0) gives 20
            // and is accepted. The distance uses Revit's internal length units, and the method
            // reads two points.
            var point1 = endPoints.First();
            if (_topoPointsCollector.CanBeAdded(point1))
            {
                return false;
            }
            var point2 = endPoints[1];
            if (!_topoPointsCollector.CanBeAdded(point2))
            {
                return false;
            }
            return point1.DistanceTo(point2) > 15;
        }
        private IList<XYZ> GetEndPoints()
        {
            // The family inserter's points are passed on as they are; an empty list counts as
            // cancellation in GetPoints.
            return _familyInserter.InsertPoints(_uiapp);
        }
    }
}
