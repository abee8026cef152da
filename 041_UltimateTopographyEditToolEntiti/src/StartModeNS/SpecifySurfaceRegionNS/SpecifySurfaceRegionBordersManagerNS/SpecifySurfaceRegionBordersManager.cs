/*
 * Lets the user pick a region border on a topography surface in Revit and returns the picked
 * points projected onto the active sketch plane. GetBorders drives everything: Init caches the
 * document, selection filter and UI document, the sketch plane is activated, and inside a
 * transaction that is later rolled back the view is turned to look down while MainCreation repeats
 * until picking ends. Each picked point, or a click point taken from the mouse hook after an
 * interrupted pick, is projected by GetPointOnSketch and handed to the preview creator, which
 * holds the border points. EscSender and the loop counter in ICurrentState decide whether picking
 * resumes and whether the result is empty. Afterwards the sketch plane is reset in a committed
 * transaction and the mouse hook is unregistered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS
{
    internal class SpecifySurfaceRegionBordersManager : ISpecifySurfaceRegionBordersManager
    {
        #region Private fields
        private readonly IFiltersFactory _filtersFactory;
        private readonly ISpecifySurfaceRegionPreviewCreator _specifySurfaceRegionPreviewCreator;
        private readonly ISketchPlaneCreator _sketchPlaneCreator;
        private readonly ICurrentState _currentState;
        private readonly ISpecifySurfaceMouseHook _specifySurfaceMouseHook;
        private readonly ICoordinateTransformer _coordinateTransformer;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IViewNavigator _viewNavigator;
        private readonly ITemporaryGraphicImagesManager _temporaryGraphicImagesManager;

        /// <summary>
        /// Set by Init on every GetBorders call and null before it, so no private method may run
        /// before Init.
        /// </summary>
        private Document _doc;
        private ISelectionFilter _filter;
        private UIDocument _uiDoc;
        #endregion

        #region Constructors
        public SpecifySurfaceRegionBordersManager(
            IFiltersFactory filtersFactory,
            ISpecifySurfaceRegionPreviewCreator specifySurfaceRegionPreviewCreator,
            ISketchPlaneCreator sketchPlaneCreator,
            ICurrentState currentState,
            ISpecifySurfaceMouseHook specifySurfaceMouseHook,
            ICoordinateTransformer coordinateTransformer,
            ISketchPlaneManager sketchPlaneManager,
            ITopoPointsCollector topoPointsCollector,
            ITemporaryPointsStorage temporaryPointsStorage,
            IViewNavigator viewNavigator)
        {
            _filtersFactory = filtersFactory;
            _specifySurfaceRegionPreviewCreator = specifySurfaceRegionPreviewCreator;
            _sketchPlaneCreator = sketchPlaneCreator;
            _currentState = currentState;
            _specifySurfaceMouseHook = specifySurfaceMouseHook;
            _coordinateTransformer = coordinateTransformer;
            _sketchPlaneManager = sketchPlaneManager;
            _topoPointsCollector = topoPointsCollector;
            _temporaryPointsStorage = temporaryPointsStorage;
            _viewNavigator = viewNavigator;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Blocks in a picking loop. Returns the preview's border points, or an empty list when
        /// picking ended with EscSender still EscBuilded.
        /// </summary>
        public IList<XYZ> GetBorders(UIApplication uiapp)
        {
            Init(uiapp);
            SetSkecthPlane();
            _temporaryPointsStorage.UpdateAll();
            using (var transaction = new Transaction(_doc))
            {
                // Temporary mode is switched on before the transaction starts and off only after
                // the rollback, and the temporary points are removed after that.
                _temporaryPointsStorage.SetTemporaryMode(true);
                transaction.Start("EtTemp");
                // Inside the transaction, so the rollback below also restores the user's view.
                SetTopViewOrientation();
                // A false return means a pick was interrupted by a click that was added as a
                // point, so picking restarts; only a true return ends the loop.
                while (!MainCreation()) { }
                _viewNavigator.Save(_uiDoc);

                transaction.RollBack();
                _viewNavigator.Restore();
                _temporaryPointsStorage.SetTemporaryMode(false);
                _temporaryPointsStorage.RemoveTemporaryPoints();
            }
            
            var result = GetResult();
            ResetSketchPlane();
            UnregisterHook();

            return result;
        }

        /// <summary>
        /// Only acts on an unlocked 3D view that is open in the UI; any other active view is left
        /// as it is.
        /// </summary>
        private void SetTopViewOrientation()
        {
            var currentView = _uiDoc.ActiveGraphicalView;
            var view3D = currentView as View3D;

            if (view3D == null)
                return;

            if (view3D.IsLocked)
                return;

            var uiView = _uiDoc
                .GetOpenUIViews()
                .FirstOrDefault(x => x.ViewId.Equals(view3D.Id));

            if (uiView == null)
                return;

            var or = view3D.GetOrientation();
            // Keeps the eye position, sets the up direction to +Y and the forward direction
            // straight down Z, so the surface is seen from above.
            view3D.SetOrientation(new ViewOrientation3D(or.EyePosition, new XYZ(0, 1, 0), new XYZ(0, 0, -15)));

            var points = _topoPointsCollector.GetAllPoints().Select(s => s.XYZPoint).ToList();

            // With no topo points there is nothing to frame, so the view is only zoomed to fit.
            if (!points.Any())
            {
                uiView.ZoomToFit();
                return;
            }

            // The extent is padded by 16 on each side, so points with X from 0 to 100 give a
            // rectangle from -16 to 116. Both corners use the highest Z plus 16, keeping the
            // rectangle in one horizontal plane above the surface.
            var xMin = points.Min(x => x.X) - 16;
            var yMin = points.Min(x => x.Y) - 16;

            var xMax = points.Max(x => x.X) + 16;
            var yMax = points.Max(x => x.Y) + 16;

            var zMax = points.Max(x => x.Z) + 16;

            var min = new XYZ(xMin, yMin, zMax);
            var max = new XYZ(xMax, yMax, zMax);

            uiView.ZoomAndCenterRectangle(min, max);
        }

        private IList<XYZ> GetResult()
        {
            // EscSender still being EscBuilded after picking yields an empty list instead of the
            // preview's points.
            if (_currentState.EscSender.Equals(EscSender.EscBuilded))
                return new List<XYZ>();

            return _specifySurfaceRegionPreviewCreator.GetBorderPoints();
        }

        private void UnregisterHook()
        {
            _specifySurfaceMouseHook.Unregister();
        }

        /// <summary>
        /// Returns false when picking should resume and true when it should stop. EscSender is
        /// reset to EscBuilded on every entry, so only a change made during this call affects the
        /// outcome.
        /// </summary>
        private bool MainCreation()
        {
            try
            {
                _currentState.EscSender = EscSender.EscBuilded;

                // Leaves only when PickObject throws; each successful pick increments
                // SpecifyRegionLoopNumber and adds the picked point.
                while (true)
                {
                    var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, _filter, IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.SelectTopoPoint));
                    _currentState.SpecifyRegionLoopNumber++;
                    AddPointToPreview(reference.GlobalPoint);
                }
            }
            catch (Exception)
            {
                // If EscSender became PointAdded while the pick was pending, the mouse hook's
                // click position is added and picking restarts; any other sender value ends
                // picking.
                if (_currentState.EscSender == EscSender.PointAdded)
                {
                    AddPointToPreviewFromClick();
                    return false;
                }
            }

            return true;
        }

        private void AddPointToPreviewFromClick()
        {
            Point mousePoint = _specifySurfaceMouseHook.GetDropPoint();
            XYZ revitPoint = _coordinateTransformer.FromScreenToRevit(_uiDoc, mousePoint);

            // Nothing is added when the screen point cannot be converted into model coordinates.
            if (revitPoint == null)
                return;

            AddPointToPreview(revitPoint);
        }

        /// <summary>
        /// Needs its own committed transaction because it runs after the temporary transaction was
        /// rolled back.
        /// </summary>
        private void ResetSketchPlane()
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(Name.Rt);
                _sketchPlaneManager.Reset();
                transaction.Commit();
            }
        }

        private void SetSkecthPlane()
        {
            _sketchPlaneManager.Activate(0);
        }

        private void ClearPreview()
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(Name.Kll);
                _specifySurfaceRegionPreviewCreator.Clear();
                transaction.Commit();
            }
        }

        private void AddPointToPreview(XYZ point)
        {
            XYZ newPoint = GetPointOnSketch(point);

            _specifySurfaceRegionPreviewCreator.AddPoint(newPoint);
            // Regenerating and refreshing right away makes each new border point visible while the
            // user keeps picking.
            _doc.Regenerate();
            _uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Projects the point along the view direction onto the sketch plane. The point and the
        /// point one unit further along ViewDirection are converted to plane coordinates, where the
        /// plane is Z = 0, and sorted by Z.
        /// </summary>
        private XYZ GetPointOnSketch(XYZ point)
        {
            var sketchPlane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();
            var planeTransform = GetTransform(sketchPlane);

            List<XYZ> points = new List<XYZ>
            {
                point,
                point + _uiDoc.ActiveGraphicalView.ViewDirection
            };

            var transformed = points.Select(planeTransform.Inverse.OfPoint);
            var list = transformed.OrderBy(x => x.Z).ToList();

            // Z values closer than 0.0001 mean the view direction runs parallel to the plane, so
            // there is no intersection.
            if (Math.Abs(list[1].Z - list[0].Z) < 0.0001)
                return null;

            // Interpolates to Z = 0: Z values -2 and 3 give proportion 2 / 5 = 0.4, and -2 + 5 *
            // 0.4 = 0. Normalized direction times distance equals the plain difference, so
            // resPoint is list[0] + (list[1] - list[0]) * proportion.
            var proportion = (0 - list[0].Z) / (list[1].Z - list[0].Z);
            var resPoint = list[0] + (list[1] - list[0]).Normalize() * list[0].DistanceTo(list[1]) * proportion;
            return planeTransform.OfPoint(resPoint);
        }

        /// <summary>
        /// Only the local Z, the offset along the plane normal, is used by GetPointOnSketch.
        /// </summary>
        private Transform GetTransform(Plane plane)
        {
            var result = Transform.Identity;

            result.Origin = plane.Origin;
            result.BasisX = plane.XVec;
            result.BasisZ = plane.Normal;
            result.BasisY = result.BasisX.CrossProduct(result.BasisZ).Normalize();

            return result;
        }

        private void Init(UIApplication uiapp)
        {
            // Must run before the filter is created, since the filter is built with this preview
            // creator.
            _specifySurfaceRegionPreviewCreator.Init(uiapp);
            _doc = uiapp.ActiveUIDocument.Document;
            _filter = _filtersFactory.GetSurfaceRegionSelectionFilter(uiapp.ActiveUIDocument, _specifySurfaceRegionPreviewCreator);
            _uiDoc = uiapp.ActiveUIDocument;
            _sketchPlaneCreator.Reset();
            _currentState.SpecifyRegionLoopNumber = 0;
            _sketchPlaneManager.Init(uiapp);
        }
        #endregion
    }
}
