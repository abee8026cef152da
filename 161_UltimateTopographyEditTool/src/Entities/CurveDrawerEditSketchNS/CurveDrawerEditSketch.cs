/*
 * Runs one interactive curve-editing session over the current sketch preview. Start reads the
 * preview's curves and builds a horizontal plane at the selected level's elevation. It hands both
 * to the curve drawer's selection provider, then writes the returned or original curves back
 * inside a Revit transaction. While the session runs, the main view is disabled, temporary graphic
 * points are hidden, and marked work planes in open views may be hidden; all of these are restored
 * afterwards. Init must run before Start and GetControls, because it creates the curve drawer
 * manager that both dereference directly; the other public members do nothing until then.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS
{
    /// <summary>
    /// Implements ICurveDrawerEditSketch by forwarding session control, undo/redo and UI controls
    /// to a CurveDrawerManager it owns.
    /// </summary>
    internal class CurveDrawerEditSketch : ICurveDrawerEditSketch
    {
        /// <summary>
        /// These two stores come from the constructor; the other collaborators are resolved from
        /// the container in Init.
        /// </summary>
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IExpandedWorkPlaneMarkStorage _expandedWorkPlaneMarkStorage;

        /// <summary>
        /// Reassigned at the start of every Start call, so they refer to whichever document was
        /// active when the last session began.
        /// </summary>
        private UIApplication _uiApp;
        private Document _doc;
        private IPropertiesManager _propertiesManager;
        private ISketchPreviewCreator _sketchPreviewCreator;
        private CurveDrawerManager _curveDrawerManager;
        private IMainViewModelManager _mainViewModelManager;
        private IUndoRedoManager _undoRedoManager;

        public CurveDrawerEditSketch(
            ITemporaryPointsStorage temporaryPointsStorage,
            IExpandedWorkPlaneMarkStorage expandedWorkPlaneMarkStorage)
        {
            _temporaryPointsStorage = temporaryPointsStorage;
            _expandedWorkPlaneMarkStorage = expandedWorkPlaneMarkStorage;
        }

        public void Init(UIApplication uiApp)
        {
            // The manager is created only here, so the null-conditional calls in SendStop,
            // UndoLast, RedoLast, IsInEditSketchMode and StopAfterFinish do nothing before Init.
            _curveDrawerManager = new CurveDrawerManager(null);

            _propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();
            _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
            _curveDrawerManager.Init(uiApp);
            _undoRedoManager = IoCContainer.ResolveMain<IUndoRedoManager>();
            _sketchPreviewCreator = IoCContainer.ResolveMain<ISketchPreviewCreator>();
            // Each commit or rollback reported by the provider refreshes the temporary points, so
            // they follow the document's current state.
            _curveDrawerManager.CurveDrawerSelectionProvider.TransactionCommittedRollbacked += OnTransactionCommittedRollbacked;
        }

        private void OnTransactionCommittedRollbacked()
        {
            _temporaryPointsStorage.UpdateAll();
        }

        public void Start(UIApplication uiApp)
        {
            InitVariables(uiApp);

            SetMainViewSettingsBefore();

            // For a level with ProjectElevation 10 the plane passes through (0, 0, 10) with normal
            // +Z; with no valid level it lies at z = 0.
            Plane plane = GetPlane();
            IList<Curve> iniCurves = CollectIniCurves();
            // True when no edit-sketch session is already running. Only then does this call hide
            // the sketch style and work planes, and so only then must a cancel restore them.
            var wasHiddenHere = !IsInEditSketchMode();
            if (wasHiddenHere)
            {
                using (Transaction trans = new Transaction(_doc))
                {
                    trans.Start(nameof(HideTemporaryGraphicPoints));
                    SetHiddenStyleToCurrentSketch();
                    HideExpandedWorkingPlanes();
                    trans.Commit();
                }
            }
            HideTemporaryGraphicPoints();

            // The provider receives the original curves and the plane and reports how the session
            // ended, plus the resulting curves.
            var curveDrawingResult = _curveDrawerManager.CurveDrawerSelectionProvider.Start(uiApp, iniCurves, plane);
            ExitType exitType = curveDrawingResult.ExitType;

            // Any exit other than Cancel counts as a change; only Accept supplies new curves,
            // every other non-cancel exit rewrites the initial curves so the hidden sketch style
            // and the work planes are restored.
            if (!exitType.Equals(ExitType.Cancel))
            {
                _sketchPreviewCreator.SetWasChanged(true);

                exitType = curveDrawingResult.ExitType;
                var sketchCurves = exitType.Equals(ExitType.Accept)
                    ? curveDrawingResult.Curves
                    : iniCurves;

                using (Transaction trans = new Transaction(_doc))
                {
                    trans.Start(nameof(SetNewSkecthCurves));
                    SetNewSkecthCurves(sketchCurves);
                    ShowExpandedWorkingPlanes();
                    trans.Commit();
                }

                // An undo entry is added only for non-cancel exits, after the transaction holding
                // the new curves has committed.
                _undoRedoManager.AddToUndo();
            }
            else if (wasHiddenHere)
            {
                // A cancelled fresh session puts back the sketch style and work planes it hid.
                using (Transaction trans = new Transaction(_doc))
                {
                    trans.Start(nameof(SetNewSkecthCurves));
                    SetNewSkecthCurves(iniCurves);
                    ShowExpandedWorkingPlanes();
                    trans.Commit();
                }
            }
            // Re-enables the main view on every path, including a cancel.
            SetMainViewSettingsAfter();
            ShowTemporaryGraphicPoints();
        }

        /// <summary>
        /// Restores the active work plane in each open view whose sketch plane is marked as
        /// expanded; if none qualify, nothing changes.
        /// </summary>
        private void ShowExpandedWorkingPlanes()
        {
            IList<View> viewsWithExpandedPlanes = CollectViewsWithExpandedWorkingPlanes();
            if (!viewsWithExpandedPlanes.Any())
                return;

            foreach (View view in viewsWithExpandedPlanes)
            {
                view.ShowActiveWorkPlane();
            }
        }

        private void HideExpandedWorkingPlanes()
        {
            IList<View> viewsWithExpandedPlanes = CollectViewsWithExpandedWorkingPlanes();
            if (!viewsWithExpandedPlanes.Any())
                return;

            foreach (View view in viewsWithExpandedPlanes)
            {
                view.HideActiveWorkPlane();
            }
        }

        private IList<View> CollectViewsWithExpandedWorkingPlanes()
        {
            // Maps every open UI view of the active document to its View element; the cast assumes
            // each view id resolves to a View.
            IEnumerable<View> openedViewsCollector = _uiApp.ActiveUIDocument
                                                           .GetOpenUIViews()
                                                           .Select(s => _doc.GetElement(s.ViewId))
                                                           .Cast<View>();

            // Pairs each view with its first dependent sketch plane, or with null if it has none.
            var openedViews = openedViewsCollector.Select(s => (View: s, WorkingPlane: GetWorkPlane(s)));

            // Drops views without a sketch plane, then keeps only those whose plane the mark
            // storage reports as marked.
            var viewsWithExpandedWPs = openedViews.Where(s => s.WorkingPlane != null).Where(s => _expandedWorkPlaneMarkStorage.IsMarked(s.WorkingPlane));
            return viewsWithExpandedWPs.Select(s => s.View).ToList();
        }

        /// <summary>
        /// Looks up the view's dependent elements filtered to the sketch-plane category and returns
        /// the first resolved element, or null.
        /// </summary>
        private Element GetWorkPlane(View view)
            => view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchPlane))
                   .Select(_doc.GetElement)
                   .FirstOrDefault();

        private void ShowTemporaryGraphicPoints() => _temporaryPointsStorage.SetVisibility(true);

        private void HideTemporaryGraphicPoints() => _temporaryPointsStorage.SetVisibility(false);

        private void SetHiddenStyleToCurrentSketch() => _sketchPreviewCreator.SetStyle(InnerLineStyle.Hidden);

        private void SetMainViewSettingsBefore() => _mainViewModelManager.SetViewEnabled(false);

        private void SetMainViewSettingsAfter() => _mainViewModelManager.SetViewEnabled(true);

        /// <summary>
        /// Rebuilds the preview from the given curves; Start always calls this inside an open
        /// transaction.
        /// </summary>
        private void SetNewSkecthCurves(IList<Curve> curves) => _sketchPreviewCreator.Create(curves, true);

        private Plane GetPlane()
        {
            double elevation = GetElevation();
            Plane ret = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.BasisZ * elevation);
            return ret;
        }

        private double GetElevation()
        {
            // Reads the level currently selected in the tool's properties.
            ElementId levelId = _propertiesManager.GetCurrentProperties().LevelId;
            Level level = _doc.GetElement(levelId) as Level;

            // A LevelId that does not resolve to a Level yields elevation 0 instead of failing.
            if (level is null)
                return 0;

            return level.ProjectElevation;
        }

        private IList<Curve> CollectIniCurves()
        {
            return _sketchPreviewCreator.GetCurves();
        }

        private void InitVariables(UIApplication uiApp)
        {
            _uiApp = uiApp;
            Document doc = uiApp.ActiveUIDocument.Document;
            _doc = doc;
        }

        /// <summary>
        /// Asks the provider to end drawing; before Init this does nothing.
        /// </summary>
        public void SendStop()
        {
            _curveDrawerManager?.CurveDrawerSelectionProvider.StopDrawing();
        }

        /// <summary>
        /// Always returns a two-item list, main control first and additional control second. Unlike
        /// the other members, this needs Init to have run first.
        /// </summary>
        public IList<UserControl> GetControls()
        {
            UserControl main = _curveDrawerManager.MainUserControl;
            UserControl additional = _curveDrawerManager.AdditionalUserControl;

            return new List<UserControl>() { main, additional };
        }

        public void InitUndoRedoActions(
            Action undoLast,
            Action redoLast,
            Action addToUndo,
            Func<int> getCurrentPositionFunc,
            Action<int> returnToPositionAction,
            Func<int> getPossibleUndoCount,
            Func<int> getPossibleRedoCount)
        {
            // The provider receives addToUndo first, followed by undoLast and redoLast; the
            // remaining delegates keep their order.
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

        public bool IsInEditSketchMode()
        {
            // Reports false before Init, which makes Start treat the session as fresh.
            return _curveDrawerManager?.CurveDrawerSelectionProvider.IsInEditSketchMode()
                ?? false;
        }

        public void StopAfterFinish()
        {
            // Forwards to the provider; before Init this does nothing.
            _curveDrawerManager?.CurveDrawerSelectionProvider.StopAfterFinish();
        }
    }
}
