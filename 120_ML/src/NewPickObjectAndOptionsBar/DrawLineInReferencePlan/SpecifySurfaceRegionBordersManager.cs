/*
 * Collects the points of a region that the user picks on the active sketch plane. GetBorders
 * initializes the preview creator, the selection filter and the sketch plane manager, then
 * activates the sketch plane. It then lets the user pick, projecting each point along the view
 * direction onto the sketch plane and adding it to the preview. When picking ends, it reads the
 * points, deletes the preview lines and resets the sketch planes, each in its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using ML.NewPickObjectAndOptionsBar.Handlers;
using static ML.NewPickObjectAndOptionsBar.Resources.UiForTransactionDialogMessages;
using static System.Math;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class SpecifySurfaceRegionBordersManager
    {
        private readonly FiltersFactory _filtersFactory;
        private readonly SpecifySurfaceRegionPreviewCreator _specifySurfaceRegionPreviewCreator;
        private readonly DrawLineState _currentState;
        private readonly SketchPlaneManager _sketchPlaneManager;
        private Document _dc;
        private ISelectionFilter _selectionFilter;
        private UIDocument _uiDocument;

        public SpecifySurfaceRegionBordersManager(FiltersFactory filtersFactory,
            SpecifySurfaceRegionPreviewCreator specifySurfaceRegionPreviewCreator, DrawLineState currentState,
            SketchPlaneManager sketchPlaneManager)
        {
            _filtersFactory = filtersFactory;
            _specifySurfaceRegionPreviewCreator = specifySurfaceRegionPreviewCreator;
            _currentState = currentState;
            _sketchPlaneManager = sketchPlaneManager;
        }
        public IList<XYZ> GetBorders(UIApplication uiapp,XYZ pickedRevitPoint)
        {
            Init(uiapp);
            Activate();
            var flag = true;
            // Select is evaluated first, so every pass makes a pick; the loop repeats only while
            // it returns false and fewer than two points are visible. Trace: the first pass adds
            // the projected start point (1 point) and the picked point (2 points). With EscSender
            // still User, the count check then ends the loop after that pass.
            while (!Select(flag, pickedRevitPoint) && GetPointsOfBorder().Count < 2)
            {
                flag = false;
            }

            // The points are the preview creator's own list, which ClearPreview leaves intact.
            // When EscSender is not User, the result is an empty list.
            var result = GetPointsOfBorder();
            ClearPreview();
            DeleteSketchPlaneIfExecutionEscape();
            return result;
        }

        private IList<XYZ> GetPointsOfBorder()
        {
            // Only a User escape sender exposes the picked points; any other sender yields a new
            // empty list.
            var isSenderUser = _currentState.EscSender.Equals(EscSender.User);
            var points = isSenderUser
              ? _specifySurfaceRegionPreviewCreator.GetBorderPoints()
              : new List<XYZ>();
            return points;
        }

        private bool Select(bool isPointNeedHighlight, XYZ firstPoint)
        {
            try
            {
                // Set before picking, so a completed pick counts as made by the user unless
                // something changes the sender during PickObject.
                _currentState.EscSender = EscSender.User;
                if (isPointNeedHighlight)
                {
                    BoundurePointHighLighter(firstPoint);
                }

                var pickedFace = _uiDocument.Selection.PickObject(ObjectType.PointOnElement, _selectionFilter,
                    Message("Удерживайте левую кнопку мыши, чтобы стереть выделенный регион"));
                BoundurePointHighLighter(pickedFace.GlobalPoint);
                // Returning the static flag lets other code stop the caller's loop by setting it.
                return SelectionProvider.ExitSelectionRegion;
            }
            catch
            {
                // Any exception, including the one PickObject throws when the user cancels,
                // returns true and ends the caller's loop.
                return true;
            }
        }

        private void DeleteSketchPlaneIfExecutionEscape()
        {
            using var transaction = new Transaction(_dc);
            transaction.Start(
                "SpecifySurfaceRegionBordersManager/DeleteSketchPlaneIfExecutionEscape");
            _sketchPlaneManager.Reset();
            transaction.Commit();
        }

        private void Activate()
        {
            _sketchPlaneManager.Activate(true);
        }

        private void ClearPreview()
        {
            using var transaction = new Transaction(_dc);
            transaction.Start("SpecifySurfaceRegionBordersManager/ClearPreview");
            _specifySurfaceRegionPreviewCreator.Clear();
            transaction.Commit();
        }

        private void BoundurePointHighLighter(XYZ point)
        {
            using var transaction = new Transaction(_dc);
            
            transaction.Start("SpecifySurfaceRegionBordersManager/BoundurePointHighLighter");
            var pointOnActiveSketchPlane = ProjectToActiveSketchPlane(point);
            _specifySurfaceRegionPreviewCreator.AddPoint(pointOnActiveSketchPlane);
            transaction.Commit();
        }


        private XYZ ProjectToActiveSketchPlane(XYZ screenPt)
        {
            // Reads the active view's sketch plane and builds a transform from the plane's origin,
            // X axis and normal. The inverse of that transform maps world points into coordinates
            // whose Z is measured along the normal.
            var plane = _uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
            var t = GetTransformFrom(plane);
            var startPointAndEndPointOnScreenPoint = new List<XYZ> { screenPt, screenPt + _uiDocument.ActiveGraphicalView.ViewDirection }
                .Select(t.Inverse.OfPoint);
            var pointsOnPlane = startPointAndEndPointOnScreenPoint.OrderBy(a => a.Z).ToList();
            // If the point and its offset along the view direction differ by less than .001 in
            // local Z, the view line is parallel to the plane and null is returned.
            var isNoIntersection = Abs(pointsOnPlane[1].Z - pointsOnPlane[0].Z) < .001;
            if (isNoIntersection)
            {
                return null;
            }
            // This ratio moves from the lower point to local Z = 0. For example, with Z values -2
            // and 3 the ratio is 2 / 5 = 0.4, and -2 + 5 × 0.4 = 0. The result is then mapped back
            // to world coordinates.
            var ratio = (0 - pointsOnPlane[0].Z) / (pointsOnPlane[1].Z - pointsOnPlane[0].Z);
            var pointInPlaneCoordinate = pointsOnPlane[0] +
                                         (pointsOnPlane[1] - pointsOnPlane[0]).Normalize() *
                                         pointsOnPlane[0].DistanceTo(pointsOnPlane[1]) * ratio;

            var projectedPoint = t.OfPoint(pointInPlaneCoordinate);
            return projectedPoint;
        }

        private Transform GetTransformFrom(Plane plane)
        {
            var a = Transform.Identity;
            a.Origin = plane.Origin;
            a.BasisX = plane.XVec;
            a.BasisZ = plane.Normal;
            a.BasisY = a.BasisX.CrossProduct(a.BasisZ).Normalize();
            return a;
        }


        private void Init(UIApplication a)
        {
            // The preview creator is initialized before the filter is built, because the filter
            // factory receives it. The sketch plane manager's Init empties its view cache for this
            // run.
            _specifySurfaceRegionPreviewCreator.Init(a);
            _dc = a.ActiveUIDocument.Document;
            _selectionFilter = _filtersFactory.GetSurfaceRegionSelectionFilter(a.ActiveUIDocument, _specifySurfaceRegionPreviewCreator);
            _uiDocument = a.ActiveUIDocument;
            _sketchPlaneManager.Init(a);
        }
    }
}
