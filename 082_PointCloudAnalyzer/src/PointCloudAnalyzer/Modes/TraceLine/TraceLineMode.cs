/*
 * Runs an interactive mode that traces lines and arcs over a Revit view. A live preview is drawn
 * into a HelixToolkit overlay group, and the cursor snaps to endpoints of curves created earlier.
 * Start resets state, opens a transaction group and starts an intermediate model manager with
 * BackgroundFunction as its background action; the manager runs the ProcessPicking loop until Esc
 * is sent programmatically. Afterwards the group is rolled back with the view restored, or
 * assimilated and recorded, depending on _committed. _pickedPoints, _snapPoints, _curveType and
 * the static _createdCurves are shared between the picking loop and the preview code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using HelixToolkit.Wpf.SharpDX;
using PointCloudAnalyzer.Analysis;
using PointCloudAnalyzer.Model;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.States;
using PointCloudAnalyzer.UI.Panels;
using PointCloudAnalyzer.Views;
using RevitWPFConnector.IntermediateModel.Management;
using UIFrameworkServices;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Point = System.Windows.Point;
using Transform = Autodesk.Revit.DB.Transform;
using RevitWPFConnector.Model.Interaction.SnapToPoint;

namespace PointCloudAnalyzer.Modes.TraceLine
{
    public partial class TraceLineMode : UIMode
    {
        #region Variables To Use

        /// <summary>
        /// Static, so one value is shared by every instance; ResetState copies it into
        /// _selectedLevel only while it is still a valid element.
        /// </summary>
        public static Level DefaultLevel;
        public Document _doc;
        private UIDocument _uiDoc;
        private GroupModel3D _previewGroup;
        /// <summary>
        /// Points confirmed so far for the current curve; BackgroundFunction previews with a copy
        /// plus the cursor point, and ResetPickedPoints either empties it or keeps only its last
        /// point.
        /// </summary>
        private List<XYZ> _pickedPoints;
        private TraceLinePanel _panel;
        /// <summary>
        /// Static list shared across instances; RefreshSnapPoints drops null or deleted entries
        /// before taking their endpoints as snap targets, and GetCurvesAtPoints searches it.
        /// </summary>
        private static List<ModelCurve> _createdCurves = new List<ModelCurve>();
        /// <summary>
        /// Endpoints of created curves after grouping; BackgroundFunction removes the entry
        /// matching the first picked point so the cursor does not snap back onto the start.
        /// </summary>
        private List<XYZ> _snapPoints;
        private PointCloudAnalysis _analysis;
        private SnapToPointManager _snapManager;
        /// <summary>
        /// Read at the end of Start to choose between assimilating and rolling back the transaction
        /// group; ResetState sets it to false.
        /// </summary>
        private bool _committed;
        private string _transactionName;
        /// <summary>
        /// Holds the computed arc midpoint when BackgroundFunction replaces the third preview
        /// point, and null otherwise.
        /// </summary>
        private XYZ _arcMidPoint;
        public GraphicsStyle _selectedLineStyle;
        public List<GraphicsStyle> _lineStyles;
        /// <summary>
        /// Together with _previousCurveType, compared against the current level and curve type in
        /// ResetPickedPoints to decide whether the last point carries over.
        /// </summary>
        public ElementId _previousSelectedLevelId;
        public Level _selectedLevel;
        public CurveType _previousCurveType;
        public CurveType _curveType;
        public bool _chain;
        public bool _isUserClosed;
        public bool _isToolChanged;
        /// <summary>
        /// Last sampled screen cursor position; BackgroundFunction skips redrawing when the cursor
        /// has moved less than 3 since this sample.
        /// </summary>
        private Point _lastCursorPoint;


    #endregion

        public UIModes GetUIModeDefinition()
        {
            return UIModes.TraceLineMode;
        }

        /// <summary>
        /// Sets the appropriate UI for this mode.
        /// </summary>
        public void SetUIPanel()
        {
            UIControlHandler.ViewModel?.SetModePanel(_panel);
        }

        #region Initial Ui Building Methods

        /// <summary>
        /// Resets required values.
        /// </summary>
        private void ResetState()
        {
            // Snap points are recomputed from the surviving curves here; Start then builds a new
            // snap manager from them.
            RefreshSnapPoints();
            _snapManager = null;
            _isToolChanged = false;
            _isUserClosed = false;
            _committed = false;
            // When DefaultLevel is missing or deleted, the earlier _selectedLevel is kept
            // unchanged.
            if (DefaultLevel?.IsValidObject == true)
            {
                _selectedLevel = DefaultLevel;
            }

            _previousSelectedLevelId = _selectedLevel?.IsValidObject == true ? _selectedLevel.Id : ElementId.InvalidElementId;
            _previousCurveType = CurveType.Line;
            _curveType = CurveType.Line;
            _panel?.ChangeActiveTool(_curveType);
            // A fresh preview group is needed for every run because Start adds it to the new
            // manager.
            _previewGroup = new GroupModel3D();
            _pickedPoints = new List<XYZ>();
            _analysis?.ResetSearchAreaDiameterValue();
        }

        public void Start()
        {
            ResetState();
            SetUIPanel();
            // Groups every transaction made during picking so the whole session is either merged
            // or discarded in one step.
            var transactionGroup = new TransactionGroup(_doc);
            try
            {
                transactionGroup.IsFailureHandlingForcedModal = false;
                transactionGroup.Start(_transactionName);
                // The outline style cache is refreshed only when its second item is absent or no
                // longer valid.
                if (SessionState.ColorStyleCache.Item2?.IsValidObject != true) SessionState.CacheOutlineStyle(_doc);
                var manager = new IntermediateModelManager(_uiDoc, true);
                manager.SetBackgroundAction(BackgroundFunction);
                manager.AddElement(_previewGroup);
                // Snap Options
                _snapManager = new SnapToPointManager(_doc, manager.GetWindow(), _snapPoints, null);
                _snapManager?.SetSuitableElementsFunction(GetCurvesAtPoints);
                _snapManager?.RegisterTab();
                // Blocks while ProcessPicking runs; the snap tab is registered before and
                // unregistered after it returns.
                manager.Start(ProcessPicking);
                _snapManager?.UnregisterTab();
                Stop();
                if (_committed == false)
                {
                    // The view state is saved before the rollback and reapplied afterwards, so
                    // discarding the session does not move the user's view.
                    var currentViewNavigator = new ViewNavigator();
                    currentViewNavigator.Save(_uiDoc);
                    if (transactionGroup.HasStarted()) transactionGroup.RollBack();
                    currentViewNavigator.Restore();
                }
                else
                {
                    // The session is recorded under the transaction name and then merged into a
                    // single undo entry by Assimilate.
                    StatesManager.Add(_transactionName);
                    transactionGroup.Assimilate();
                }
            }
            finally
            {
                // Runs in finally so the group is released even if picking throws.
                transactionGroup.Dispose();
            }
        }

        /// <summary>
        /// Returns each created curve that has either endpoint almost equal to any of the given
        /// points; the break keeps a curve from being added twice.
        /// </summary>
        private List<Element> GetCurvesAtPoints(IEnumerable<XYZ> points)
        {
            var result = new List<Element>();
            foreach (var curve in _createdCurves)
            {
                // endPoints is a lazy query, so the two endpoints are re-read for every point
                // tested.
                var endPoints = Enumerable.Range(0, 2).Select(index => curve.GeometryCurve.GetEndPoint(index));
                foreach (var point in points)
                {
                    if (endPoints.Any(endPoint => endPoint.IsAlmostEqualTo(point)))
                    {
                        result.Add(curve);
                        break;
                    }
                }
            }

            return result;
        }

        private void ProcessPicking()
        {
            // The failure handler is detached for the whole loop and reattached after it ends.
            _doc.Application.FailuresProcessing -= FailureHandling.OnFailuresProcessing;
            UIControlHandler.EscSentProgrammatically = false;
            // Each pass clears the preview and runs one picking step for the current curve type
            // until the Esc flag is set.
            while (UIControlHandler.EscSentProgrammatically != true)
            {
                ClearPreview();
                var succeeded = true;
                switch (_curveType)
                {
                    // With no curve type, the pick only waits for user input; any exception,
                    // including a cancel, is swallowed and succeeded stays true, so picked points
                    // are kept.
                    case CurveType.None:
                        if (_uiDoc != null)
                        {
                            GeometryExtensions.EnsureActiveView(_uiDoc);
                        }

                        try
                        {
                            _uiDoc.Selection.PickObject(ObjectType.Nothing, ResourceStrings.ok(1498864675));
                        }
                        catch
                        {
                            // ignored
                        }

                        break;
                    case CurveType.Line:
                        succeeded = bdh();
                        break;
                    case CurveType.Arc:
                        succeeded = bdi();
                        break;
                }

                // A failed step discards the picked points, or keeps just the last one when
                // ResetPickedPoints' chaining conditions hold.
                if (succeeded == false)
                {
                    ResetPickedPoints();
                }
            }

            UIControlHandler.EscSentProgrammatically = false;
            _doc.Application.FailuresProcessing += FailureHandling.OnFailuresProcessing;
        }

        private void ResetPickedPoints()
        {
            var levelId = _selectedLevel?.IsValidObject == true ? _selectedLevel.Id : ElementId.InvalidElementId;
            // Keeps the last point only when the user has not closed the mode, chaining is on, the
            // curve type differs from _previousCurveType, and the level id is unchanged. Example:
            // picked [A, B], chaining on, previous Line, now Arc, same level, gives [B].
            if (_isUserClosed == false && _chain == true && !_previousCurveType.Equals(_curveType) &&
                _previousSelectedLevelId.Equals(levelId) == true)
            {
                // On an empty list LastOrDefault yields null, and the Where turns that into an
                // empty list.
                _pickedPoints = new List<XYZ> {_pickedPoints.LastOrDefault()}.Where(point => point != null).ToList();
            }
            else
            {
                _pickedPoints = new List<XYZ>();
            }
        }

        public void Stop()
        {
            ClearPreview();
            UIControlHandler.EscSentProgrammatically = false;
        }

        private void RefreshSnapPoints()
        {
            try
            {
                // Curves deleted from the document, for example by undo, are removed from the
                // static list permanently.
                _createdCurves = _createdCurves.Where(curve => curve != null && curve.IsValidObject).ToList();
                // Each curve contributes both endpoints, and the combined set is collapsed by
                // CollapseByGroup with the argument 9.
                _snapPoints = GeometryExtensions.CollapseByGroup(_createdCurves.SelectMany(curve => new[]
                {
                    curve.GeometryCurve.GetEndPoint(0),
                    curve.GeometryCurve.GetEndPoint(1)
                }), 9);
                _snapManager?.UpdateSourcePoints(_snapPoints);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Unit normal of the plane through three points, (second − first) × (third − second).
        /// Example: (0,0,0), (1,0,0), (1,1,0) gives (1,0,0) × (0,1,0) = (0,0,1).
        /// </summary>
        private XYZ GetNormal(XYZ first, XYZ second, XYZ third)
        {
            return second.Subtract(first).CrossProduct(third.Subtract(second)).Normalize();
        }

        #endregion

        #region Drawing Methods

        private void ClearPreview()
        {
            _previewGroup?.Children?.Clear();
        }

        /// <summary>
        /// Computes the candidate next point from the cursor or snap, builds tentative curves from
        /// the picked points plus that candidate, and redraws the preview segments.
        /// </summary>
        public void BackgroundFunction()
        {
            if (CollectionHelper.yy(_pickedPoints))
            {
                var firstOrDefault = _snapPoints.FirstOrDefault<XYZ>(this.IsFirstPickedPoint);
                if (firstOrDefault != null)
                {
                    _snapPoints.Remove(firstOrDefault);
                    this._snapManager?.UpdateSourcePoints(this._snapPoints);
                }
            }

            this._snapManager?.UpdateSnapPosition();
            if (CollectionHelper.yy(_pickedPoints) == false)
            {
                ClearPreview();
                return;
            }

            // Sheets, schedules, table views and perspective 3D views get no preview.
            if (_uiDoc?.ActiveGraphicalView?.IsValidObject != true || _uiDoc.ActiveGraphicalView is ViewSheet ||
                _uiDoc.ActiveGraphicalView is ViewSchedule || _uiDoc.ActiveGraphicalView is TableView ||
                (_uiDoc.ActiveGraphicalView as View3D)?.IsPerspective == true)
            {
                return;
            }

            var uiView = _uiDoc.GetOpenUIViews().FirstOrDefault(IsActiveView);
            if (uiView?.IsValidObject != true)
            {
                return;
            }

            var controlPoint = GeometryExtensions.ToWindowsPoint(System.Windows.Forms.Cursor.Position);
            if (GeometryExtensions.PointDistance(_lastCursorPoint, controlPoint) < 3)
            {
                return;
            }

            _lastCursorPoint = controlPoint;
            var point = (XYZ) null;
            // A snapped point is projected along the view direction onto the horizontal plane at
            // the level elevation; without a level, the nearest point from the cloud analysis is
            // used instead.
            if (this._snapManager?.PreSelectedPoint != null)
            {
                if (_selectedLevel?.IsValidObject == true)
                {
                    point = this._snapManager.PreSelectedPoint;
                    point = CoordinationUtils.IntersectRayWithPlane(point, _uiDoc.ActiveGraphicalView.ViewDirection.Negate(), XYZ.BasisZ,
                        new XYZ(0, 0, _selectedLevel.ProjectElevation));
                    if (point == null)
                    {
                        return;
                    }

                    point = GeometryExtensions.WithZ(point, _selectedLevel.ProjectElevation);
                }
                else
                {
                    point = this._analysis?.FindNearestPoint(this._snapManager.PreSelectedPoint, true);
                }
            }
            else
            {
                // Without a snap, the cursor is converted to a model point at the level elevation,
                // or at elevation 0 and then replaced by the nearest cloud point.
                if (_selectedLevel?.IsValidObject == true)
                {
                    point = CoordinationUtils.TransformToRevitPoint(_doc, uiView, controlPoint,
                        _selectedLevel.ProjectElevation);
                    if (point == null)
                    {
                        return;
                    }

                    point = GeometryExtensions.WithZ(point, _selectedLevel.ProjectElevation);
                }
                else
                {
                    point = CoordinationUtils.TransformToRevitPoint(_doc, uiView, controlPoint, 0);
                    if (point == null)
                    {
                        return;
                    }

                    point = this._analysis?.FindNearestPoint(point, true);
                }
            }

            if (point == null)
            {
                return;
            }

            var list = new List<XYZ>();
            list.AddRange(_pickedPoints);
            list.Add(point);
            // Compared with distances between screen-space points, not model distances.
            var elevationTolerance = 30;
            // With two picks plus the cursor, a cursor within 30 of either pick on screen replaces
            // the third point with a semicircle midpoint. Example: (0,0,z) and (4,0,z) give chord
            // midpoint (2,0,z), half-length 2 and BasisZ × (1,0,0) = (0,1,0), so (2,2,z).
            // IsClockwise picks which side.
            if (list.Count.Equals(3))
            {
                var screenPoint = CoordinationUtils.TransformToScreenPoint(this._uiDoc, list[0]).Value;
                var point2 = CoordinationUtils.TransformToScreenPoint(this._uiDoc, list[1]).Value;
                var point3 = CoordinationUtils.TransformToScreenPoint(this._uiDoc, list[2]).Value;
                if (GeometryExtensions.PointDistance(point2, point3) <= elevationTolerance ||
                    GeometryExtensions.PointDistance(screenPoint, point3) <= elevationTolerance)
                {
                    var direction = this.IsClockwise(screenPoint, point2, GeometryExtensions.ToWindowsPoint(System.Windows.Forms.Cursor.Position))
                        ? XYZ.BasisZ
                        : XYZ.BasisZ.Negate();
                    var xyz = list[1].Subtract(list[0]);
                    var xyz2 = list[0].Add(list[1]).Multiply(0.5);
                    var length = xyz.GetLength() / 2.0;
                    var direction2 = direction.CrossProduct(xyz.Normalize());
                    var xyz3 = xyz2 + direction2 * length;
                    list[2] = xyz3;
                    _arcMidPoint = xyz3;
                }
                else
                {
                    _arcMidPoint = null;
                }
            }
            else
            {
                _arcMidPoint = null;
            }

            // Passing null means the preview curves get no graphics style.
            var values = this.CreateCurves(list, null).Where(curve => curve != null);
            this.ClearPreview();
            if (values.Any())
            {
                // Opaque black is the default; the selected line style's color replaces it only
                // while that style is valid.
                var color = new System.Windows.Media.Color();
                color.A = byte.MaxValue;
                color.R = 0;
                color.G = 0;
                color.B = 0;
                var color2 = color;
                if (_selectedLineStyle?.IsValidObject == true)
                {
                    color = new System.Windows.Media.Color();
                    color.A = byte.MaxValue;
                    color.R = _selectedLineStyle.GraphicsStyleCategory.LineColor.Red;
                    color.G = _selectedLineStyle.GraphicsStyleCategory.LineColor.Green;
                    color.B = _selectedLineStyle.GraphicsStyleCategory.LineColor.Blue;
                    color2 = color;
                }

                foreach (var curve in values)
                {
                    var list2 = curve.Tessellate();
                    // Hermite splines that tessellate to 10000 or more points are left out of the
                    // preview.
                    if (list2.Count >= 10000 && curve is HermiteSpline)
                    {
                        continue;
                    }

                    // Each segment becomes its own model that carries the full position list but
                    // indexes only points i and i+1, so n tessellated points give n − 1 models.
                    for (var i = 0; i < list2.Count - 1; i++)
                    {
                        var lineGeometry3D = new LineGeometry3D();
                        lineGeometry3D.Positions = new Vector3Collection(list2.Select(position =>
                            new SharpDX.Vector3((float) position.X, (float) position.Y, (float) position.Z)));
                        lineGeometry3D.Indices = new IntCollection(new[]
                        {
                            i,
                            i + 1
                        });
                        var geometry = lineGeometry3D;
                        var lineGeometryModel3D = new LineGeometryModel3D
                        {
                            Geometry = geometry,
                            Color = color2,
                            Thickness = 0.6499999761581421
                        };
                        _previewGroup.Children.Add(lineGeometryModel3D);
                    }
                }
            }
        }

        /// <summary>
        /// Line mode always builds a line from the first to the last point. Arc mode builds a line
        /// for two points and an arc for three; any other count yields nothing. Null curves are
        /// filtered out, and the style is applied only when it is valid.
        /// </summary>
        private List<Curve> CreateCurves(List<XYZ> points, GraphicsStyle lineStyle)
        {
            var list = new List<Curve>();
            switch (_curveType)
            {
                case CurveType.Line:
                    list.Add(this.CreateLine(points));
                    break;
                case CurveType.Arc:
                    if (points.Count.Equals(2))
                    {
                        list.Add(this.CreateLine(points));
                    }
                    else if (points.Count.Equals(3))
                    {
                        list.AddRange(this.CreateArc(points));
                    }

                    break;
            }

            list = list.Where(curve => curve != null).ToList();
            if (lineStyle?.IsValidObject == true)
            {
                list.ForEach(curve => curve.SetGraphicsStyleId(lineStyle.Id));
            }

            return list;
        }


        private Line CreateLine(List<XYZ> points)
        {
            Line result = null;
            try
            {
                // Returns null for fewer than two points or for ends closer than the tolerance,
                // which Line.CreateBound would reject.
                if (points.Count < 2 || points.First().DistanceTo(points.Last()) <= ToleranceConstants.Tolerance)
                {
                    return null;
                }

                result = Line.CreateBound(points.First(), points.Last());
                // With a valid level and view, the line is projected at the level elevation. If
                // ProjectLineToView throws, the catch returns the unprojected line already held in
                // result.
                if (_selectedLevel?.IsValidObject == true && _uiDoc?.ActiveGraphicalView?.IsValidObject == true)
                {
                    if (_selectedLevel?.IsValidObject == true)
                    {
                        result = GeometryExtensions.ProjectLineToView(result, _uiDoc.ActiveGraphicalView, _selectedLevel.ProjectElevation);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return result;
        }

        #endregion

        #region Specific Element Extractors

        private List<Curve> CreateArc(List<XYZ> points)
        {
            var result = new List<Curve>();
            try
            {
                if (points.Count < 3)
                {
                    return result;
                }

                if (_selectedLevel?.IsValidObject == true && _uiDoc?.ActiveGraphicalView?.IsValidObject == true)
                {
                    // Points are projected along the view direction onto the level plane; any that
                    // fail are dropped, so fewer than three can remain.
                    points = points.Select(point => CoordinationUtils.IntersectRayWithPlane(point,
                            _uiDoc.ActiveGraphicalView.ViewDirection.Negate(), XYZ.BasisZ,
                            new XYZ(0, 0, _selectedLevel.ProjectElevation)))
                        .Where(point => point != null).ToList();
                    if (points.Count < 3)
                    {
                        return result;
                    }

                    if (points[0].DistanceTo(points[1]) >= ToleranceConstants.Tolerance && points[0].DistanceTo(points[2]) >= ToleranceConstants.Tolerance &&
                        points[1].DistanceTo(points[2]) >= ToleranceConstants.Tolerance)
                    {
                        // Arc.Create takes the two ends first and a point on the arc third,
                        // matching the midpoint computed in BackgroundFunction.
                        result.Add(Arc.Create(points[0], points[1], points[2]));
                    }
                }
                else
                {
                    // Without a level, the arc is built flat at Z = 0. Its tessellated points are
                    // then moved along Z onto the plane through the first original point, using
                    // the normal of the three original points, and joined into a non-periodic
                    // Hermite spline.
                    var list = points.Select(point => new XYZ(point.X, point.Y, 0))
                        .ToList();
                    if (list[0].DistanceTo(list[1]) >= ToleranceConstants.Tolerance && list[0].DistanceTo(list[2]) >= ToleranceConstants.Tolerance &&
                        list[1].DistanceTo(list[2]) >= ToleranceConstants.Tolerance)
                    {
                        var arc = Arc.Create(list[0], list[1], list[2]);
                        var normal = points[2].Subtract(points[1]).CrossProduct(points[1].Subtract(points[0])).Normalize();
                        var splinePoints = arc.Tessellate().Select(point =>
                            CoordinationUtils.IntersectRayWithPlane(point, XYZ.BasisZ, normal, points.First())).ToList();
                        var hermiteSpline = HermiteSpline.Create(splinePoints, false);
                        result.Add(hermiteSpline);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// True when the 2D cross product of (second − first) and (third − first) is negative.
        /// Example: (0,0), (1,0), (0,1) gives 1·1 − 0·0 = 1, so false.
        /// </summary>
        private bool IsClockwise(Point first, Point second, Point third)
        {
            return (second.X - first.X) * (third.Y - first.Y) - (second.Y - first.Y) * (third.X - first.X) < 0.0;
        }

        private GraphicsStyle GetGraphicsStyle(ElementId id)
        {
            return _doc.GetElement(id) as GraphicsStyle;
        }

        private GraphicsStyle GetLineStyle(ElementId id)
        {
            return _doc.GetElement(id) as GraphicsStyle;
        }

        private bool IsFirstPickedPoint(XYZ point)
        {
            // First() throws on an empty list, so this must only be used while at least one point
            // has been picked.
            return point.IsAlmostEqualTo(_pickedPoints.First());
        }

        private bool IsActiveView(UIView view)
        {
            // Selects the open UIView that displays the active graphical view.
            return view.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id);
        }

        #endregion
    }
}
