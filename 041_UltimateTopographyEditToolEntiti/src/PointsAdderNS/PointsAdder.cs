/*
 * Runs an interactive Revit loop that adds topography points where the user picks faces. Each pass
 * acts on the shared PostAction in the current state. Start captures the active document,
 * refreshes the collected points, sets PostAction to AddPoints and activates the sketch plane. The
 * loop then runs until a pass sees PostAction.None. An AddPoints pass turns a picked face point
 * into a topo point in its own transaction, records undo, refreshes the preview creases and adds
 * the point to the topography. Undo, redo, work-plane activation, preview clearing and list import
 * instead clear PostAction, so the next pass ends the loop unless something sets it again.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS
{
    internal class PointsAdder : IPointsAdder
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly ITopoManager _topoManager;
        private readonly ICurrentState _currentState;
        private readonly IViewModelManager _viewModelManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly IPointMovePlaneManager _pointMovePlaneManager;
        private readonly IViewChangeManager _viewChangeManager;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ICreaseManager _creaseManager;

        private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;

        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly IImportListPointsAdder _importListPointsAdder;


        /// <summary>
        /// Both are assigned in InitIniState from the active UI document on every Start. All
        /// transactions and element lookups here use them, so no private method may run before
        /// Start.
        /// </summary>
        private Document _doc;
        private UIDocument _uiDoc;

        public PointsAdder(IFiltersFactory filtersFactory, ITopoManager topoManager, IViewModelManager viewModelManager,
            IUndoRedoManager undoRedoManager, ISketchPlaneManager sketchPlaneManager,
            IPointMovePlaneManager pointMovePlaneManager, IViewChangeManager viewChangeManager,
            IMainViewModelManager mainViewModelManager, IViewNavigator viewNavigator,
            ITopoPointsCollector topoPointsCollector, ICreaseManager creaseManager,
            ICurveDrawerEditSketch curveDrawerEditSketch,
            ITopoPointsFactory topoPointsFactory,
            IImportListPointsAdder importListPointsAdder,
            ICurrentState currentState,
            ITemporaryPointsStorage temporaryPointsStorage
            )
        {
            _filtersFactory = filtersFactory;
            _topoManager = topoManager;
            _viewModelManager = viewModelManager;
            _undoRedoManager = undoRedoManager;
            _sketchPlaneManager = sketchPlaneManager;
            _pointMovePlaneManager = pointMovePlaneManager;
            _viewChangeManager = viewChangeManager;
            _mainViewModelManager = mainViewModelManager;
            _viewNavigator = viewNavigator;
            _topoPointsCollector = topoPointsCollector;
            _creaseManager = creaseManager;
            _curveDrawerEditSketch = curveDrawerEditSketch;
            _topoPointsFactory = topoPointsFactory;
            _importListPointsAdder = importListPointsAdder;
            _currentState = currentState;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// The first item is always true. The second is true only when EscSender is App once the
        /// loop has finished.
        /// </summary>
        public (bool, bool) Start(UIApplication uiApp)
        {
            InitIniState(uiApp);
            return StartLoop();
        }

        #region private

        #region Start

        /// <summary>
        /// The loop stops only when StartSingleLoop returns false, which happens for
        /// PostAction.None or any value the switch does not list.
        /// </summary>
        private (bool, bool) StartLoop()
        {
            while (true)
            {
                if (!StartSingleLoop()) break;
            }

            // While edit-sketch mode is active, the sketch plane reset is skipped and the plane
            // state is left for that mode.
            if (!IsExitFromUndoRedoToSketchMode())
            {
                ResetSketchPlaneManager(); //новые данные не сохраняем, возвращаем старые
            }

            return (true, IoCContainer.CurrentState.EscSender.Equals(EscSender.App));
        }

        private bool IsExitFromUndoRedoToSketchMode()
        {
            return _curveDrawerEditSketch.IsInEditSketchMode();
        }

        /// <summary>
        /// Reset changes the model, so it runs inside its own committed transaction. UpdateAll then
        /// refreshes the temporary point graphics to match.
        /// </summary>
        private void ResetSketchPlaneManager()
        {
            using (var tr = new Transaction(_doc))
            {
                tr.Start(TransactionNameProvider.GetInstance().Get());
                _sketchPlaneManager.Reset();
                tr.Commit();
            }
            _temporaryPointsStorage.UpdateAll();
        }
        
        /// <summary>
        /// Every listed action except None returns true. AddPoints leaves PostAction unchanged, so
        /// picking repeats until a cancel or another action replaces it.
        /// </summary>
        private bool StartSingleLoop()
        {
            var action = IoCContainer.CurrentState.PostAction;

            switch (action)
            {
                case PostAction.AddPoints:
                    return StartAddPoints();

                case PostAction.Redo:
                    return RedoPoints();
                
                case PostAction.Undo:
                    return UndoPoints();

                case PostAction.CreateSurfaceViaGeometry:
                    ActivateWorkPlane();
                    return true;

                case PostAction.CreatePointsFromPreview:
                    ClearPreview();
                    return true;

                case PostAction.CreatePointsFromList:
                    ImportListPoints();
                    return true;

                case PostAction.None:
                default:
                    return false;
            }
        }

        /// <summary>
        /// PostAction is cleared before Launch, so any action set during the import survives into
        /// the next pass.
        /// </summary>
        private void ImportListPoints()
        {
            _currentState.PostAction = PostAction.None;
            _importListPointsAdder.Launch(_uiDoc);
        }

        private void ClearPreview()
        {
            IoCContainer.AddPointsPreviewManager.Clear();
            IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        /// <summary>
        /// Uses the same plane index 0 that InitIniState activates.
        /// </summary>
        private void ActivateWorkPlane()
        {
            _sketchPlaneManager.Activate(0);
            IoCContainer.CurrentState.PostAction = PostAction.None;
            _temporaryPointsStorage.UpdateAll();
        }

        /// <summary>
        /// PostAction is cleared after RedoLast, so any action RedoLast sets is overwritten.
        /// UndoPoints clears it before UndoLast, so an action set there is kept.
        /// </summary>
        private bool RedoPoints()
        {
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.None;
            return true;
        }

        private bool UndoPoints()
        {
            IoCContainer.CurrentState.PostAction = PostAction.None;
            _undoRedoManager.UndoLast();
            return true;
        }

        /// <summary>
        /// A null point from a cancelled or failed pick still returns true. The next pass then
        /// depends on the PostAction the catch blocks in GetPoint left behind.
        /// </summary>
        private bool StartAddPoints()
        {
            var point = GetPoint();

            if (point == null) return true; //esc

            ProcceedPoint(point);
            return true;
        }

        /// <summary>
        /// Points the collector rejects are dropped silently. Otherwise the point is committed
        /// first, then undo is recorded and the creases are updated, and only then is the point
        /// added to the topography.
        /// </summary>
        private void ProcceedPoint(XYZ point)
        {
            if (!_topoPointsCollector.CanBeAdded(point)) return;

            var topoPoint = CreateNewTopoPoint(point);
            _undoRedoManager.AddToUndo();
            UpdatePreviewCreases();
            _topoManager.AddTopoPointsToTopo(new List<ITopoPoint> {topoPoint});
        }

        private void UpdatePreviewCreases()
        {
            using (var tr = new Transaction(_doc))
            {
                tr.Start(TransactionNameProvider.GetInstance().Get());
                _creaseManager.UpdatePreviewCreases();
                tr.Commit();
            }
        }

        #endregion

        #region GetTopoPoint

        /// <summary>
        /// The transaction is committed, unlike the picking one, so the elements the factory
        /// creates stay in the model.
        /// </summary>
        private ITopoPoint CreateNewTopoPoint(XYZ finPoint)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start(TransactionNameProvider.GetInstance().Get());
                var topoPoint = _topoPointsFactory.GetTopoPoint(_doc, finPoint, false);
                transaction.Commit();

                return topoPoint;
            }
        }

        #endregion

        #region GetPoint

        /// <summary>
        /// The transaction opened here exists only to host the DirectShape the filter creates for
        /// picking, and it is always rolled back. The success path rolls back and disposes inside
        /// try. The finally block acts only while the transaction is still a valid object, so it
        /// does not roll back twice. The preview manager is initialised before picking and cleared
        /// in finally on every exit.
        /// </summary>
        private XYZ GetPoint()
        {
            IoCContainer.AddPointsPreviewManager.Init(_uiDoc);

            var transaction = new Transaction(_doc);
            transaction.Start(TransactionNameProvider.GetInstance().Get());


            try
            {
                // Selection mode is SpecificElements only while the pick runs; finally sets it
                // back to None.
                IoCContainer.CurrentState.SelectionMode = SelectionMode.SpecificElements;
                var resString = IoCContainer.ResolveMain<IMultiLangManager>()
                    .GetValue(MultiLangKey.KEY_CHOOSE_POINT);

                var selectionFilter = _filtersFactory.GetAddPointsSelectionFilter(_uiDoc,
                    _topoManager.GetTopoId());

                // EscSender is set to Program before picking because the general catch block tests
                // it to recognise a cancelled add-points pick.
                IoCContainer.CurrentState.EscSender = EscSender.Program;

                if (selectionFilter is AddPointsSelectionFilter filter)
                {
                    filter.CreateDirectShapeElement(_doc); // Create here DirectShape
                }

                // The pick is limited to faces that pass the add-points filter, which is built for
                // the current topography id.
                var reference = _uiDoc.Selection.PickObject(ObjectType.Face, selectionFilter, resString);
                // The view state is saved before the rollback and restored after it.
                _viewNavigator.Save(_uiDoc);
                transaction.RollBack();
                _viewNavigator.Restore();
                transaction.Dispose();

                return GetPointFromReference(reference);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Returns to the previous view, or closes the main view if there is none.
                // PostAction is not changed here.
                if (!_viewChangeManager.SetPreviousView())
                {
                    _mainViewModelManager.CloseView();
                }


                return null;
            }
            catch (Exception e)
            {
                // Only when the pick was started by this program in AddPoints mode is the state
                // reset to Start mode with PostAction None, which ends the loop on the next pass.
                if (IoCContainer.CurrentState.EscSender.Equals(EscSender.Program) &&
                    IoCContainer.CurrentState.PostAction.Equals(PostAction.AddPoints))
                {
                    IoCContainer.CurrentState.EscSender = EscSender.None;
                    IoCContainer.CurrentState.PostAction = PostAction.None;
                    IoCContainer.CurrentState.MainMode = MainMode.Start;
                }

                return null;
            }

            finally
            {
                if (transaction.IsValidObject)
                {
                    _viewNavigator.Save(_uiDoc);
                    _viewNavigator.Restore();
                    transaction.RollBack();
                    transaction.Dispose();
                }
                
                IoCContainer.CurrentState.SelectionMode = SelectionMode.None;
                IoCContainer.AddPointsPreviewManager.Clear();
            }
        }

        /// <summary>
        /// A face on a topography element is projected onto the horizontal elevation plane. Any
        /// other face keeps its X and Y and gets a new Z from SetElevation.
        /// </summary>
        private XYZ GetPointFromReference(Reference reference)
        {
            if (!IsPointOnWorkingPlane(reference))
            {
                return SetElevation(reference.GlobalPoint);
            }

            var point = ProjectToPlane(reference.GlobalPoint);

            return point;
        }

        /// <summary>
        /// With no elevation in the view model the point is returned unchanged. Otherwise it is
        /// projected along the active view direction onto the horizontal plane at that elevation.
        /// </summary>
        private XYZ ProjectToPlane(XYZ point)
        {
            var vmElevation = _viewModelManager.GetAddPointsElevation();

            if (!vmElevation.HasValue) return point;

            // The plane's origin sits at the view-model elevation, with normal BasisZ.
            XYZ origin = new XYZ(0, 0, vmElevation.Value);
            _pointMovePlaneManager.CreatePlane(XYZ.BasisZ, origin);
            var projectedPoint = _pointMovePlaneManager.ProjectOnPlane(point, _uiDoc.ActiveGraphicalView.ViewDirection);

            return projectedPoint;
        }

        /// <summary>
        /// With elevation 2 and a picked Z of 5, Relative mode gives Z 7 and any other mode gives Z
        /// 2. With no elevation set, the point is kept as picked.
        /// </summary>
        private XYZ SetElevation(XYZ point)
        {
            var vmElevation = _viewModelManager.GetAddPointsElevation();
            if (!vmElevation.HasValue) return point;

            var addPointsMode = _viewModelManager.GetAddPointsMode();

            var elevation = addPointsMode.Equals(ElevationType.Relative)
                ? vmElevation.Value + point.Z
                : vmElevation.Value;

            XYZ newPoint = new XYZ(point.X, point.Y, elevation);
            return newPoint;
        }

        /// <summary>
        /// A missing element or category yields null, which GetValueOrDefault turns into false. The
        /// result is true only for the Topography built-in category.
        /// </summary>
        private bool IsPointOnWorkingPlane(Reference reference)
        {
            var element = _doc.GetElement(reference);
            var isPointOnWorkingPlane = element?.Category?.Id.Equals(new ElementId(BuiltInCategory.OST_Topography));

            return isPointOnWorkingPlane.GetValueOrDefault();
        }

        #endregion
        
        /// <summary>
        /// UpdatePoints refreshes the collector before the first CanBeAdded check. PostAction
        /// AddPoints makes the first pass start picking.
        /// </summary>
        private void InitIniState(UIApplication uiApp)
        {
            _uiDoc = uiApp.ActiveUIDocument;
            _doc = uiApp.ActiveUIDocument.Document;
            _topoPointsCollector.UpdatePoints();
            IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
            IoCContainer.CurrentState.EscSender = EscSender.Program;
            IoCContainer.CurrentState.SelectionMode = SelectionMode.None;

            _sketchPlaneManager.Init(uiApp);
            _sketchPlaneManager.Activate(0);
        }

        #endregion
    }
}
