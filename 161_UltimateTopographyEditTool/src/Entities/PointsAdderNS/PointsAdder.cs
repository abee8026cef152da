/*
 * Runs a point-adding session on a Revit topography. Start records the active document, prepares
 * the sketch plane and point collector, and seeds the shared IoCContainer.CurrentState with
 * PostAction.AddPoints; StartLoop then dispatches on that PostAction. A pick asks for a point on
 * an element inside a transaction that is never committed, then adjusts the point's elevation; if
 * the collector accepts it, the code builds a topo point, refreshes preview creases, records an
 * undo step and adds the point to the topography. The other actions run undo, redo, plane
 * activation, preview clearing or list import, and set PostAction back to None. The shared
 * PostAction, EscSender and SelectionMode carry requests into this class and report how a pick
 * ended.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    class PointsAdder : IPointsAdder
    {

        private readonly IFiltersFactory _filtersFactory;
        private readonly ITopoManager _topoManager;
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
        private readonly ICurrentState _currentState;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;

        /// <summary>
        /// Set by InitIniState from the active UI document. Every transaction and pick in this
        /// class uses them, so Start must run before any other member.
        /// </summary>
        private UIDocument _uiDoc;
        private Document _doc;

        public PointsAdder(
            IFiltersFactory filtersFactory,
            ITopoManager topoManager,
            IViewModelManager viewModelManager,
            IUndoRedoManager undoRedoManager,
            ISketchPlaneManager sketchPlaneManager,
            IPointMovePlaneManager pointMovePlaneManager,
            IViewChangeManager viewChangeManager,
            IMainViewModelManager mainViewModelManager,
            IViewNavigator viewNavigator,
            ITopoPointsCollector topoPointsCollector,
            ICreaseManager creaseManager,
            ICurveDrawerEditSketch curveDrawerEditSketch,
            ITopoPointsFactory topoPointsFactory,
            IImportListPointsAdder importListPointsAdder,
            ICurrentState currentState,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _filtersFactory = filtersFactory;
            _topoManager = topoManager;
            _sketchPlaneManager = sketchPlaneManager;
            _viewModelManager = viewModelManager;
            _undoRedoManager = undoRedoManager;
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
        /// The first item is always true. The second is true only when CurrentState.EscSender
        /// equals EscSender.PointsAdder after the loop. StartLoop's element names do not carry
        /// over, so callers see them as success and create.
        /// </summary>
        public (bool success, bool create) Start(UIApplication uiApp)
        {
            InitIniState(uiApp);
            var result = StartLoop();
            return result;
        }

        private (bool IsModelModified, bool isExitByEsc) StartLoop()
        {
            // StartSingleLoop returns false only for a PostAction it doesn't handle, such as None,
            // and the call repeats until a handled action runs. Each handled branch returns true,
            // including a pick that yields no point, so one handled action ends the loop.
            while (!StartSingleLoop())
            {

            }

            // When the tool was left in sketch edit mode, the sketch plane is kept as is.
            // Otherwise it is reset and the temporary points are refreshed to match.
            if (!IsExitFromUndoRedoToSketchMode())
            {
                ResetSketchPlaneManager();
            }          

            return (true, IoCContainer.CurrentState.EscSender.Equals(EscSender.PointsAdder));
        }

        private bool IsExitFromUndoRedoToSketchMode()
        { 
            return _curveDrawerEditSketch.IsInEditSketchMode();
        }

        private void ResetSketchPlaneManager()
        {
            // Reset changes the document, and Revit accepts model changes only inside an open
            // transaction, so the reset is wrapped and committed here.
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("Reset Sketch Plane");
                _sketchPlaneManager.Reset();
                tr.Commit();

            }

            // Runs after the commit so the temporary points reflect the reset plane.
            _temporaryPointsStorage.UpdateAll();
        }

        private bool StartSingleLoop()
        {

            // PostAction is read from shared state on each pass. Every handler except the pick
            // path sets it back to None, so a request is consumed once.
            var postAction = IoCContainer.CurrentState.PostAction;

            switch (postAction)
            {
                case PostAction.AddPoints:
                    return StartAddPoints();
                case PostAction.Undo:
                    return UndoPoints();
                case PostAction.Redo:
                    return RedoPoints();
                case PostAction.ActivateWorkPlane:
                    ActivateWorkPlane();
                    return true;
                case PostAction.ClearPreview:
                    ClearPreview();
                    return true;
                case PostAction.ImportListPoints:
                    ImportListPoints();
                    return true;
                // Unhandled values, including None, return false, which makes StartLoop call
                // again.
                default:
                    return false;
            }

        }

        private void ImportListPoints()
        {
            // Cleared before the import launches. This branch goes through the injected state
            // rather than the IoCContainer.CurrentState used by the other branches.
            _currentState.PostAction = PostAction.None;
            _importListPointsAdder.Launch(_uiDoc);
        }

        private void ClearPreview()
        {
            IoCContainer.AddPointsPreviewManager.Clear();
            IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        private void ActivateWorkPlane()
        {
            // Activates plane 0, the same index InitIniState uses, then refreshes the temporary
            // points for the active plane.
            _sketchPlaneManager.Activate(0);
            _temporaryPointsStorage.UpdateAll();
            IoCContainer.CurrentState.PostAction = PostAction.None;
        }

        private bool RedoPoints()
        {
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.None;

            return true; 
        }

        private bool UndoPoints()
        {
            // Undo clears PostAction before running and redo clears it after; either way the
            // request is consumed.
            IoCContainer.CurrentState.PostAction = PostAction.None;
            _undoRedoManager.UndoLast();

            return true;
        }

        private bool StartAddPoints()
        {
            // GetPoint returns null when the pick threw. True is still returned, so the loop ends
            // without adding anything.
            var point = GetPoint();
            if (point == null)
                return true;

            ProcceedPoint(point);

            return true;
        }

        private void ProcceedPoint(
            XYZ point
            )
        {

            // Rejected points are dropped before any transaction, undo step or preview update.
            if (!_topoPointsCollector.CanBeAdded(point))
                return;

            // The topo point is created and committed first, then preview creases are refreshed,
            // and only then is an undo step recorded and the point added to the topography as a
            // one-element list.
            var newTopoPoint = CreateNewTopoPoint(point);
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
            _topoManager.AddTopoPointsToTopo(new List<ITopoPoint>() { newTopoPoint });

        }

        private void UpdatePreviewCreases()
        {
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("UpdatePreviewCreases");
                _creaseManager.UpdatePreviewCreases();
                tr.Commit();

            }
        }

        private ITopoPoint CreateNewTopoPoint(XYZ finPoint)
        {
            // Committed, unlike the GetPoint transaction, so the factory's changes stay in the
            // document.
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("Create TopoPoint");
                var res = _topoPointsFactory.GetTopoPoint(_doc, finPoint, true);
                tr.Commit();

                return res;
            }
        }

        private XYZ GetPoint()
        {
            string statusBarTipPrompt;
            ISelectionFilter selectionFilter;
            XYZ directShapePoint;

            // The preview manager is initialised before each pick and cleared in finally, so a
            // preview never outlives one pick.
            IoCContainer.AddPointsPreviewManager.Init(_uiDoc);

            // Never committed. Anything made in it, such as the direct-shape element from the
            // filter, exists only during the pick and is removed by the rollback.
            using (Transaction tr = new Transaction(_doc))
            {
                tr.Start("GetPoint");
                Reference reference;

                try
                {
                    IoCContainer.CurrentState.SelectionMode = SelectionMode.PointsAdder;
                    // The body runs once and breaks; the pick either returns a reference or
                    // throws.
                    while (true)
                    {
                        // Reset to Revit before the pick. The generic catch re-queues AddPoints
                        // only while EscSender still reads Revit, and StartLoop reports an Esc
                        // exit only when it reads PointsAdder.
                        IoCContainer.CurrentState.EscSender = EscSender.Revit;

                        statusBarTipPrompt = IoCContainer.ResolveMain<UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.IMultiLangManager>()
                            .GetValue(UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLangKey.SelectAPoint);

                        selectionFilter = _filtersFactory.GetAddPointsSelectionFilter(_uiDoc, _topoManager.GetTopoId());

                        if (selectionFilter is UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters.AddPointsSelectionFilter addPointsFilter)
                        {
                            addPointsFilter.CreateDirectShapeElement(_doc);
                        }

                        // PickObject throws when the user cancels instead of returning null, which
                        // sends control to the catch blocks.
                        reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, selectionFilter, statusBarTipPrompt);
                        // View state is saved before the point is computed and the transaction
                        // rolled back, then restored after the rollback.
                        _viewNavigator.Save(_uiDoc);
                        directShapePoint = GetPointFromReference(reference);

                    tr.RollBack();
                    _viewNavigator.Restore();
                    tr.Dispose();

                        break;

                    }

                    return directShapePoint;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    // An Autodesk InvalidOperationException from the pick falls back to the
                    // previous view. It closes the main view when SetPreviousView returns false,
                    // and no point is returned.
                    if (!_viewChangeManager.SetPreviousView())
                    {
                        _mainViewModelManager.CloseView();
                    }
                    return null;
                }
                catch (Exception)
                {

                    // Any other exception, such as the cancellation PickObject raises on Esc,
                    // re-queues AddPoints in Start mode only when EscSender is still Revit and no
                    // other PostAction is pending. Otherwise the pending request is kept.
                    if (IoCContainer.CurrentState.EscSender.Equals(EscSender.Revit) && IoCContainer.CurrentState.PostAction.Equals(PostAction.None))
                    { 
                        IoCContainer.CurrentState.EscSender = EscSender.Revit;
                        IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
                        IoCContainer.CurrentState.MainMode = MainMode.Start;
                    }

                    return null;
                }
                finally
                {
                    // Handles paths where the try block didn't reach its own rollback and dispose.
                    // View state is saved and restored around this rollback the same way.
                    if (tr.IsValidObject)
                    {
                        _viewNavigator.Save(_uiDoc);
                        tr.RollBack();
                        _viewNavigator.Restore();
                        tr.Dispose();
                    }
                    // Selection mode and preview are reset on every exit path, whether the pick
                    // succeeded or threw.
                    IoCContainer.CurrentState.SelectionMode = SelectionMode.All;
                    IoCContainer.AddPointsPreviewManager.Clear();
                }
            }
        }

        private XYZ GetPointFromReference(Reference reference)
        {

            // Points picked on a sketch line are projected onto a plane; points on any other
            // element only get their Z replaced or offset.
            if (!IsPointOnWorkingPlane(reference))
            {
                return SetElevation(reference.GlobalPoint);
            }
            return ProjectToPlane(reference.GlobalPoint);

        }

        private XYZ ProjectToPlane(
            XYZ point
            )
        {
            
            // With no elevation set, the picked point is used as is. Example: elevation 5 builds a
            // horizontal plane through (0,0,5), and the point is projected onto it along the
            // active view's direction.
            var elevation = _viewModelManager.GetAddPointsElevation();

            if (!elevation.HasValue)
                return point;

            var planeOrigin = new XYZ(0, 0, elevation.Value);
            _pointMovePlaneManager.CreatePlane(XYZ.BasisZ, planeOrigin);
            return _pointMovePlaneManager.ProjectOnPlane(point, _uiDoc.ActiveGraphicalView.ViewDirection);


        }

        private XYZ SetElevation(
            XYZ point
            )
        {
            var elevation = _viewModelManager.GetAddPointsElevation();

            if (!elevation.HasValue)
                return point;

            // Relative mode adds the elevation to the picked Z and other modes replace it. With
            // elevation 2 and a point at Z 10, Relative gives 12 and any other mode gives 2; X and
            // Y are kept.
            var newZ = _viewModelManager.GetAddPointsMode().Equals(ElevationType.Relative) ? elevation.Value + point.Z : elevation.Value;

            return new XYZ(point.X, point.Y, newZ);

        }

        private bool IsPointOnWorkingPlane(Reference reference) 
        {
            // True only when the picked element's category is OST_SketchLines. A missing element
            // or category yields false.
            return _doc.GetElement(reference)?.Category?.Id.Equals(new ElementId(BuiltInCategory.OST_SketchLines)) ?? false;



        }

        private void InitIniState(UIApplication uiApp)
        {
            // Re-read on every Start, so each session binds to the document that is active at that
            // moment.
            _uiDoc = uiApp.ActiveUIDocument;
            _doc = uiApp.ActiveUIDocument.Document;
            _sketchPlaneManager.Init(uiApp);
            // Refreshed before the first pick reaches CanBeAdded.
            _topoPointsCollector.UpdatePoints();
            _sketchPlaneManager.Activate(0);
            IoCContainer.CurrentState.EscSender = EscSender.Revit;
            // State starts at AddPoints, so the loop's first pass offers the point pick.
            IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
            // Stays All until GetPoint switches it to PointsAdder for the duration of a pick.
            IoCContainer.CurrentState.SelectionMode = SelectionMode.All;
        }
    }
}
