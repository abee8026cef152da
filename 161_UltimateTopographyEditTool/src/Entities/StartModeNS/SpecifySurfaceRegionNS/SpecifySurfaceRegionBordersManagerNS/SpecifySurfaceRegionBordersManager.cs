/*
 * Runs an interactive session in which the user picks points that outline a surface region, then
 * returns those points. GetBorders calls Init first, which sets the document, UI document and
 * selection filter that every later step uses. It then registers the mouse hook and activates the
 * sketch plane, and opens a transaction. Inside it, the view is turned to a top-down orientation
 * and pick attempts repeat until MainCreation reports the end. Each picked point is projected onto
 * the sketch plane and added to the preview. The transaction is then rolled back, the result is
 * read, the sketch plane is reset and the hook is unregistered.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System;
using System.Linq;
using System.Collections.Generic;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class SpecifySurfaceRegionBordersManager : ISpecifySurfaceRegionBordersManager
    {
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
        /// These three fields are set by Init and are null until GetBorders runs.
        /// </summary>
        private Document _doc;
        private ISelectionFilter _filter;
        private UIDocument _uiDoc;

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
            _coordinateTransformer = coordinateTransformer;
            _specifySurfaceMouseHook = specifySurfaceMouseHook;
            _sketchPlaneManager = sketchPlaneManager;
            _topoPointsCollector = topoPointsCollector;
            _temporaryPointsStorage = temporaryPointsStorage;
            _viewNavigator = viewNavigator;
        }

        /// <summary>
        /// Returns the picked border points, or an empty list when the session ends by the
        /// data-view escape path. The hook is registered before picking, because the keyboard path
        /// asks it for the drop point. It is unregistered only after the result is read.
        /// </summary>
        public IList<XYZ> GetBorders(UIApplication uiapp)
        {
            Init(uiapp);
            _specifySurfaceMouseHook.Register(uiapp);
            SetSkecthPlane();
            _temporaryPointsStorage.UpdateAll();

            // Everything drawn during picking happens in this transaction and is undone by
            // RollBack. Only ResetSketchPlane commits a change.
            using(Transaction transaction = new Transaction(_doc))
            {
                _temporaryPointsStorage.SetTemporaryMode(true);
                transaction.Start(MultiLangRekitHelper.btUGMsDmURrk(9901));
                SetTopViewOrientation();
                // Each pass makes one pick attempt. The loop stops only when MainCreation returns
                // true.
                while (MainCreation() == false)
                {
                    // do nothing
                }
                // The view state is saved and restored after picking ends, while the temporary
                // points are still present. Temporary mode is switched off only after they are
                // removed.
                _viewNavigator.Save(_uiDoc);
                _viewNavigator.Restore();
                _temporaryPointsStorage.RemoveTemporaryPoints();
                _temporaryPointsStorage.SetTemporaryMode(false);
                transaction.RollBack();
            }  

            // GetResult runs after the rollback and before the hook is removed. It still reads
            // _currentState.EscSender, which the last pick attempt left set.
            var res = GetResult();

            ResetSketchPlane();
            UnregisterHook();

            return res;
        }

        /// <summary>
        /// Applies the top-down orientation only to an unlocked 3D view that has an open UI view.
        /// Any other view is left unchanged and is not zoomed.
        /// </summary>
        private void SetTopViewOrientation()
        {
            var view = _uiDoc.ActiveGraphicalView;
            if (!(view is View3D))
            {
                return;
            }
            var view3D = view as View3D;

            if (view3D == null)
            {
                return;
            }

            if (view3D.IsLocked)
            {
                return;
            }

            var activeView = _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(view3D.Id));

            if (activeView == null)
            {
                return;
            }

            // Orientation is read first so that the current eye position is kept.
            var viewOrientation = view3D.GetOrientation();
            
            // The eye position is kept, with up set to +Y and forward set to -Z, so the user picks
            // in a plan-like view.
            view3D.SetOrientation(
                new ViewOrientation3D(
                    viewOrientation.EyePosition,
                    new XYZ(0,1,0),
                    new XYZ(0,0,-1)
                    )
                );
            
            // With no topography points, the view is simply zoomed to fit.
            var topoPoints = _topoPointsCollector.GetAllPoints();

            var pts = topoPoints.Select(s => s.XYZPoint).ToList();

            if (pts.Any() == false)
            {
                activeView.ZoomToFit();
                return;
            }

            // The points' XY extent is padded by 16 on each side, and the rectangle sits at the
            // highest Z plus 16. For example, X from 0 to 100, Y from 0 to 50 and maximum Z of 10
            // give corners (-16,-16,26) and (116,66,26).
            var minx = pts.Min(x => x.X) - 16;
            var miny = pts.Min(x => x.Y) - 16;
            var maxx = pts.Max(x => x.X) + 16;
            var maxy = pts.Max(x => x.Y) + 16;
            var maxz = pts.Max(x => x.Z) + 16;

            var p1 = new XYZ(minx, miny, maxz);
            var p2 = new XYZ(maxx, maxy, maxz);

            activeView.ZoomAndCenterRectangle(p1, p2);
        }

        /// <summary>
        /// Returns an empty list when EscSender still holds SpecifyCommandDataView, the value
        /// MainCreation sets before every pick. Otherwise it returns the preview creator's border
        /// points.
        /// </summary>
        private IList<XYZ> GetResult()
        {
            if (_currentState.EscSender.Equals(EscSender.SpecifyCommandDataView))
            {
                return new List<XYZ>();
            }
            return _specifySurfaceRegionPreviewCreator.GetBorderPoints();
        }

        private void UnregisterHook()
        {
            _specifySurfaceMouseHook.Unregister();
        }

        /// <summary>
        /// Returns false to request another pick and true to end the loop. EscSender is set before
        /// PickObject so that, after an exception, the catch block can tell whether it was changed
        /// to SpecifyCommandKeyBoard during the pick.
        /// </summary>
        private bool MainCreation()
        {
            try
            {
                _currentState.EscSender = EscSender.SpecifyCommandDataView;
                // Counts pick attempts since Init reset the count to 0.
                _currentState.SpecifyRegionLoopNumber++;
                var pickedObject = _uiDoc.Selection.PickObject(
                    ObjectType.Element, 
                    _filter, 
                    IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.C519)
                    );
                var isEnded = false;
                // A normal pick adds its global point and never ends the loop. The loop ends only
                // through the catch block.
                AddPointToPreview(pickedObject.GlobalPoint);
                return isEnded;
            }
            catch (Exception)
            {
                // Any exception from the pick comes here. With the keyboard sender, the hook's
                // drop point is added and picking continues. With any other sender value, the loop
                // stops.
                if (_currentState.EscSender == EscSender.SpecifyCommandKeyBoard)
                {
                    AddPointToPreviewFromClick();  
                    return false;
                }
                else
                {
                    return true;
                }
            }   
        }

        /// <summary>
        /// Converts the hook's screen drop point to model coordinates. It adds nothing when the
        /// conversion yields null.
        /// </summary>
        private void AddPointToPreviewFromClick()
        {
            var screenPoint = _specifySurfaceMouseHook.GetDropPoint();
            var revitPoint = _coordinateTransformer.FromScreenToRevit(_uiDoc, screenPoint);
            if (revitPoint == null)
            {
                return;
            }
            AddPointToPreview(revitPoint);
        }

        /// <summary>
        /// Runs in its own committed transaction because it happens after the picking transaction
        /// was rolled back.
        /// </summary>
        private void ResetSketchPlane()
        {
            using(Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(MultiLangRekitHelper.btUGMsDmURrk(10086));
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
            using (Transaction tra = new Transaction(_doc))
            {
                tra.Start(MultiLangRekitHelper.btUGMsDmURrk(10204));
                _specifySurfaceRegionPreviewCreator.Clear();                    
                tra.Commit();
            }
        }

        /// <summary>
        /// Regenerate and RefreshActiveView run after each added point, so the preview shows every
        /// point as soon as it is added.
        /// </summary>
        private void AddPointToPreview(XYZ point)
        {
            var pointOnSketch = GetPointOnSketch(point);
            _specifySurfaceRegionPreviewCreator.AddPoint(pointOnSketch);
            _doc.Regenerate();
            _uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Intersects the line through the point, along the view direction, with the sketch plane.
        /// Both line points are mapped into the plane's local frame, where the plane is Z = 0, and
        /// sorted by Z. For example, local Z values of -2 and 3 give parameter (0 - (-2)) / 5 =
        /// 0.4. The result is p0 + (p1 - p0) * 0.4, which has Z = 0, and it is mapped back to model
        /// space.
        /// </summary>
        private XYZ GetPointOnSketch(XYZ point)
        {
            Plane plane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();
            Transform transform = GetTransform(plane);

            double parameter;
            var transformedPoints = new List<XYZ>()
                {
                    point,
                    point 
                        + _uiDoc.ActiveGraphicalView.ViewDirection
                }
                .Select(transform.Inverse.OfPoint)
                .OrderBy(x => x.Z).ToList();
            // Returns null when the view direction barely changes the local Z, which happens when
            // it is nearly parallel to the sketch plane and the intersection would divide by
            // almost zero.
            if(Math.Abs(transformedPoints[1].Z-transformedPoints[0].Z) < MyTolerance.MyGeometryTolerance)
            {
                return null;
            }
            parameter = (0 - transformedPoints[0].Z) / (transformedPoints[1].Z - transformedPoints[0].Z);
            // The normalized direction times the length equals p1 - p0, so this is p0 + (p1 - p0)
            // * parameter.
            var transformedResultPoint = transformedPoints[0] + (transformedPoints[1] - transformedPoints[0]).Normalize()*transformedPoints[0].DistanceTo(transformedPoints[1]) * parameter;
            XYZ result = transform.OfPoint(transformedResultPoint);
            return result;
        }

        /// <summary>
        /// Builds the frame used by GetPointOnSketch, with its origin and X axis taken from the
        /// plane and its Z axis from the plane normal.
        /// </summary>
        private Transform GetTransform(Plane plane)
        {
            Transform transform = Transform.Identity;
            transform.Origin = plane.Origin;
            transform.BasisX = plane.XVec;
            transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();
            transform.BasisZ = plane.Normal;
            return transform;
        }

        /// <summary>
        /// Resets the pick counter and rebuilds the selection filter from the active UI document
        /// and the preview creator on every call to GetBorders.
        /// </summary>
        private void Init(UIApplication uiapp)
        {
            _specifySurfaceRegionPreviewCreator.Init(uiapp);
            _sketchPlaneManager.Init(uiapp);
            _currentState.SpecifyRegionLoopNumber = 0;
            _uiDoc = uiapp.ActiveUIDocument;
            _filter = _filtersFactory.GetSurfaceRegionSelectionFilter(uiapp.ActiveUIDocument, _specifySurfaceRegionPreviewCreator);
            _sketchPlaneCreator.Reset();
            _doc = uiapp.ActiveUIDocument.Document;
        }
    }
}
