/*
 * Runs an interactive curve-editing session over the current sketch preview in a Revit document.
 * Init creates the drawing manager, resolves the shared services from the container and subscribes
 * to the provider's transaction event. Start then disables the main view, builds a horizontal
 * plane at the selected level's elevation, hides marked work planes, temporary points and the
 * current sketch, and hands the existing curves to the selection provider. Depending on how the
 * session exits, the sketch preview is rebuilt inside a transaction from either the drawn or the
 * initial curves, the work planes are shown again, and an undo step may be recorded. Init must run
 * before Start, because Start relies on the objects Init creates.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.StaticClassesNS.MathematicStuffNS.GeometryStuffNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
namespace UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS
{
    internal class CurveDrawerEditSketch : ICurveDrawerEditSketch
    {
        /// <summary>
        /// Shared with the provider's transaction event, so after each commit or rollback these
        /// points are refreshed.
        /// </summary>
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        /// <summary>
        /// Decides which work planes count as expanded. Only views whose work plane is marked here
        /// have their active work plane hidden or shown.
        /// </summary>
        private readonly IExpandedWorkPlaneMarkStorage _expandedWorkPlaneMarkStorage;
        /// <summary>
        /// This field and _doc are reassigned on every Start, so they follow the document that is
        /// active at that moment.
        /// </summary>
        private UIApplication _uiApp;
        private Document _doc;
        private IPropertiesManager _propertiesManager;
        private ISketchPreviewCreator _sketchPreviewCreator;
        private IMainViewModelManager _mainViewModelManager;
        private IUndoRedoManager _undoRedoManager;
        /// <summary>
        /// Created in Init. Its selection provider runs the drawing loop and supplies the controls
        /// and the undo/redo hooks.
        /// </summary>
        private CurveDrawerManager _curveDrawerManager;
        public CurveDrawerEditSketch(
            ITemporaryPointsStorage temporaryPointsStorage,
            IExpandedWorkPlaneMarkStorage expandedWorkPlaneMarkStorage)
        {
            _temporaryPointsStorage = temporaryPointsStorage;
            _expandedWorkPlaneMarkStorage = expandedWorkPlaneMarkStorage;
        }
        /// <summary>
        /// Each call creates a fresh manager and subscribes to its provider. GetControls
        /// dereferences the manager directly, so Init must run before it.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            _curveDrawerManager = new CurveDrawerManager();
            _sketchPreviewCreator = IoCContainer.ResolveMain<ISketchPreviewCreator>();
            _propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();
            _curveDrawerManager.Init(uiApp);
            _undoRedoManager = IoCContainer.ResolveMain<IUndoRedoManager>();
            _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
            _curveDrawerManager.CurveDrawerSelectionProvider.TransactionCommittedRollbacked +=
                OnTransactionCommittedRollbacked;
        }
        /// <summary>
        /// Keeps the temporary points in step with the document after the drawing provider commits
        /// or rolls back a transaction.
        /// </summary>
        private void OnTransactionCommittedRollbacked()
        {
            _temporaryPointsStorage.UpdateAll();
        }
        public void Start(UIApplication uiApp)
        {
            Plane plane;
            IList<Curve> iniCurves;
            CurveDrawingResult res;
            InitVariables(uiApp);
            SetMainViewSettingsBefore();
            plane = GetPlane();
            iniCurves = CollectIniCurves();
            // If the provider is already in edit-sketch mode, the hiding transaction is skipped.
            // The same flag later decides whether a FinishedByEC exit restores the sketch.
            var wasHiddenHere = !IsInEditSketchMode();
            if (wasHiddenHere)
            {
                using var t = new Transaction(_doc);
                t.Start("CurveDrawEditing");
                HideExpandedWorkingPlanes();
                SetHiddenStyleToCurrentSketch();
                t.Commit();
            }
            HideTemporaryGraphicPoints();
            res = _curveDrawerManager.CurveDrawerSelectionProvider.Start(uiApp, iniCurves, plane);
            // Every exit type except FinishedByEC counts as a change. FinishedByDrawing keeps the
            // drawn curves, while any other such type rebuilds the preview from the initial
            // curves. In both cases the preview is flagged as changed, and an undo step is
            // recorded after the commit.
            if (!res.ExitType.Equals(ExitType.FinishedByEC))
            {
                _sketchPreviewCreator.SetWasChanged(true);
                var exitType = res.ExitType;
                var editedCurves = exitType.Equals(ExitType.FinishedByDrawing)
                    ? res.Curves
                    : iniCurves;
                using (var t1 = new Transaction(_doc))
                {
                    t1.Start("CurveDrawEditing");
                    SetNewSkecthCurves(editedCurves);
                    ShowExpandedWorkingPlanes();
                    t1.Commit();
                }
                _undoRedoManager.AddToUndo();
            }
            else if (wasHiddenHere)
            {
                // Reached on FinishedByEC, but only when this call did the hiding. The initial
                // curves are restored, no undo step is added and the change flag is left
                // untouched.
                using var t2 = new Transaction(_doc);
                t2.Start("CurveDrawEditing");
                SetNewSkecthCurves(iniCurves);
                ShowExpandedWorkingPlanes();
                t2.Commit();
            }
            // The main view and the temporary points are restored on every path through Start.
            SetMainViewSettingsAfter();
            ShowTemporaryGraphicPoints();
        }
        private void ShowExpandedWorkingPlanes()
        {
            var views = CollectViewsWithExpandedWorkingPlanes();
            if (!views.Any()) return;
            foreach (var view in views)
            {
                view.ShowActiveWorkPlane();
            }
        }
        private void HideExpandedWorkingPlanes()
        {
            var views = CollectViewsWithExpandedWorkingPlanes();
            if (!views.Any()) return;
            foreach (var view in views)
            {
                view.HideActiveWorkPlane();
            }
        }
        /// <summary>
        /// Maps each open UI view to its view element and looks up that view's work plane. Views
        /// with no work plane, or with an unmarked one, are dropped.
        /// </summary>
        private IList<View> CollectViewsWithExpandedWorkingPlanes()
        {
            var views = _uiApp.ActiveUIDocument.GetOpenUIViews()
                .Select(s => _doc.GetElement(s.ViewId))
                .Cast<View>()
                .Select(s => new
                {
                    View = s,
                    WorkingPlane = GetWorkPlane(s)
                })
                .Where(s => s.WorkingPlane is not null)
                .Where(s => _expandedWorkPlaneMarkStorage.IsMarked(s.WorkingPlane))
                .Select(s => s.View)
                .ToList();
            return views;
        }
        private Element GetWorkPlane(
            View view)
        {
            // Treats the first dependent element in the OST_CLines category as the view's work
            // plane, and yields null when there is none.
            var dependElemIds = ((Element)view).GetDependentElements(
                    new ElementCategoryFilter(BuiltInCategory.OST_CLines))
                .Select(_doc.GetElement)
                .FirstOrDefault();
            return dependElemIds;
        }
        private void ShowTemporaryGraphicPoints()
        {
            _temporaryPointsStorage.SetVisibility(true);
        }
        private void HideTemporaryGraphicPoints()
        {
            _temporaryPointsStorage.SetVisibility(false);
        }
        private void SetHiddenStyleToCurrentSketch()
        {
            _sketchPreviewCreator.SetStyle(InnerLineStyle.Hidden);
        }
        private void SetMainViewSettingsBefore()
        {
            _mainViewModelManager.SetViewEnabled(false);
        }
        private void SetMainViewSettingsAfter()
        {
            _mainViewModelManager.SetViewEnabled(true);
        }
        /// <summary>
        /// Replaces the sketch preview with the given curves. Both callers invoke it inside an
        /// already started transaction.
        /// </summary>
        private void SetNewSkecthCurves(
              IList<Curve> curves)
        {
            _sketchPreviewCreator.Create(
                curves,
                true);
        }
        /// <summary>
        /// Builds a horizontal plane with a +Z normal through (0,0,elevation). For example, a level
        /// with project elevation 10 gives the origin (0,0,10).
        /// </summary>
        private Plane GetPlane()
        {
            double elevation = GetElevation();
            var pl = Plane.CreateByNormalAndOrigin(
                XYZ.BasisZ, XYZ.BasisZ * elevation);
            return pl;
        }
        /// <summary>
        /// Falls back to 0 when the current properties' level id does not resolve to a Level
        /// element.
        /// </summary>
        private double GetElevation()
        {
            var selectedProperties = _propertiesManager.GetCurrentProperties();
            var id = selectedProperties.LevelId;
            var level = _doc.GetElement(id) as Level;
            if (level is null)
                return 0;
            double elevation = level.ProjectElevation;
            return elevation;
        }
        private IList<Curve> CollectIniCurves()
        {
            var curves = _sketchPreviewCreator.GetCurves();
            return curves;
        }
        private void InitVariables(
            UIApplication uiApp)
        {
            _uiApp = uiApp;
            _doc = uiApp.ActiveUIDocument.Document;
        }
        /// <summary>
        /// Does nothing if Init has not created the manager yet.
        /// </summary>
        public void SendStop()
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider.StopDrawing();
        }
        /// <summary>
        /// Returns the manager's main control first and its additional control second.
        /// </summary>
        public IList<UserControl> GetControls()
        {
            var res = new List<UserControl>
            {
                _curveDrawerManager.MainUserControl,
                _curveDrawerManager.AdditionalUserControl
            };
            return res;
        }
        /// <summary>
        /// The provider receives addToUndo first, then undoLast and redoLast, which differs from
        /// the order of this method's own parameters. Nothing is forwarded before Init.
        /// </summary>
        public void InitUndoRedoActions(
            Action undoLast,
            Action redoLast,
            Action addToUndo,
            Func<int> getCurrentPositionFunc,
            Action<int> returnToPositionAction,
            Func<int> getPossibleUndoCount,
            Func<int> getPossibleRedoCount)
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider?.SetUndoRedoActions(
                addToUndo,
                undoLast,
                redoLast,
                getCurrentPositionFunc,
                returnToPositionAction,
                getPossibleUndoCount,
                getPossibleRedoCount);
        }
        public void UndoLast()
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider?.UndoLast();
        }
        public void RedoLast()
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider?.RedoLast();
        }
        /// <summary>
        /// Reports false while no manager exists, which lets Start treat the sketch as needing to
        /// be hidden.
        /// </summary>
        public bool IsInEditSketchMode()
        {
            return _curveDrawerManager?.CurveDrawerSelectionProvider.IsInEditSketchMode() ?? false;
        }
        /// <summary>
        /// Forwards to the provider, and is a no-op before Init.
        /// </summary>
        public void StopAfterFinish()
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider.StopAfterFinish();
        }
    }
}
