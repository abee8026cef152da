/*
 * Builds a split-line preview in a Revit document from points picked one by one, turning each
 * completed group of points into a curve in the current drawing mode: line, tangent arc,
 * three-point arc or spline. Init must run first, since it creates the two DirectShape elements
 * that show the cursor-following point and curve. AddPointToPreview buffers a topo point and, once
 * the mode's point count is reached, commits a curve. Committing checks the curve against itself,
 * against the terrain creases and against earlier committed curves, stores it as a DirectShape and
 * restarts the buffer from the curve's end point. Splines have no point limit and are committed
 * only when CreateAndAddCurveFromCurrentPreviewPoints is called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS
{
    internal class SplitLinePreviewCreatorEndByButton : ISplitLinePreviewCreatorEndByButton
    {
        private readonly IViewModelManager _viewModelManager;
        private readonly IInterfaceManager _interfaceManager;
        private readonly IDirectShapeCreator _directShapeCreator;
        private readonly ICurveSelfIntersectorChecker _selfIntersectorChecker;
        private readonly ITopoManager _topoManager;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly ISpltLinesIntersectMessage _spltLinesIntersectMessage;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;

        /// <summary>
        /// Ids of the DirectShapes holding committed curves, in the order they were made;
        /// GetPreviewCurvesIds hands out this same list.
        /// </summary>
        private IList<ElementId> _previewCurveIds;
        private Document _doc;
        /// <summary>
        /// Points picked for the curve being drawn; after each commit only a clone of the restart
        /// point remains.
        /// </summary>
        private IList<ITopoPoint> _previewPoints;
        /// <summary>
        /// End tangent of the last committed curve; it is null until the first commit and after
        /// ClearPreviewPoints, and Tangent mode then falls back to a straight line.
        /// </summary>
        private XYZ _tangentDirection;
        
        private UIDocument _uiDoc;
        /// <summary>
        /// These two shapes are created once in Init and reshaped in place, rather than recreated,
        /// as the cursor moves.
        /// </summary>
        private DirectShape _freePointDirectShape;
        private DirectShape _freeCurveDirectShape;


        public SplitLinePreviewCreatorEndByButton(IViewModelManager viewModelManager, IInterfaceManager interfaceManager, IDirectShapeCreator directShapeCreator,
                                                ICurveSelfIntersectorChecker selfIntersectorChecker, ITopoManager topoManager, IRTreeXYZComparer rTreeXyzComparer, 
                                                ISpltLinesIntersectMessage spltLinesIntersectMessage, 
                                                ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter)
        {
            _viewModelManager = viewModelManager;
            _interfaceManager = interfaceManager;
            _directShapeCreator = directShapeCreator;
            _selfIntersectorChecker = selfIntersectorChecker;
            _topoManager = topoManager;
            _rTreeXyzComparer = rTreeXyzComparer;
            _spltLinesIntersectMessage = spltLinesIntersectMessage;
            _topoPointsFactory = topoPointsFactory;
            _topoPointsDeleter = topoPointsDeleter;
        }

        public void Init(UIDocument uiDoc)
        {
            _previewCurveIds = new List<ElementId>();
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            _previewPoints = new List<ITopoPoint>();
            // DirectShape.CreateElement changes the document, so Init has to be called inside an
            // open transaction.
            _freePointDirectShape = DirectShape.CreateElement(uiDoc.Document, new ElementId(BuiltInCategory.OST_GenericModel));
            _freeCurveDirectShape = DirectShape.CreateElement(uiDoc.Document, new ElementId(BuiltInCategory.OST_GenericModel));
            // Only the free curve shape gets this presentation setting; the free point shape keeps
            // the defaults.
            _directShapeCreator.SetPresentationType(_freeCurveDirectShape, true);
            _tangentDirection = null;
        }

        public void CreateAndAddCurveFromCurrentPreviewPoints()
        {
            var splitLineDrawingMode = _viewModelManager.GetSplitLineDrawingMode();
            // Fewer points than the mode needs give a null curve, and the method then returns
            // without any change.
            var curve = CreateCurve(_previewPoints.Select(s => s.XYZPoint).ToList(), splitLineDrawingMode);
            if (curve == null) return;
            if (!CheckIsCurveValid(curve))
            {
                // A rejected curve keeps only the first buffered point, so the user redraws the
                // segment from the same start.
                ShowIntersectingMessage();
                ClearPreviewPointsExceptFirst();
                return;
            }

            // The rubber-band curve and the cursor point are emptied before the committed curve is
            // drawn so they don't overlap it.
            if (IsLastFreeCurveValid()) ResetShapeLastFreeCurve();
            if (IsLastFreePointValid()) ResetShapeFreePoint();
            // This is set before the buffer is reset, so that the next Tangent-mode curve
            // continues smoothly from this curve's end.
            SetTangentDirection(curve);

            _interfaceManager.SetLineStyle(curve, InnerLineStyle.CurvesPreviewLine);
            var curveId = _directShapeCreator.Create(curve, false);
            _previewCurveIds.Add(curveId);

            // For a three-point arc the second buffered point is the arc's end, because Arc.Create
            // takes the ends first; other modes, the spline included, restart from the last point.
            var lastPreviewPoint = splitLineDrawingMode.Equals(SplitLineDrawMode.ArcByThreePoints)
                ? _previewPoints[1]
                : _previewPoints.LastOrDefault();
            // The clone starts the next segment; the Where drops the null that LastOrDefault gives
            // when the buffer was empty.
            _previewPoints = new List<ITopoPoint>() { lastPreviewPoint?.Clone() }.Where(x => x != null).ToList();
        }

        private void ShowIntersectingMessage()
        {
            _spltLinesIntersectMessage.Post(_doc);
        }

        private bool CheckIsCurveValid(Curve curve)
        {
            // The curve passes only when it neither crosses itself nor crosses a crease or an
            // earlier committed curve in plan.
            if (!IsSelfIntersecting(curve))
                return !DoIntersectOtherCreaseInPlane(curve);
            return false;
        }

        private bool DoIntersectOtherCreaseInPlane(Curve curve)
        {
            // 1. Получить все линии сгибам в 2D
            var envCreases = _topoManager.GetEnvCreases();
            var envLinesList = envCreases.Select(s => s.Line).ToList();
            // 2. Отфильтровать кривые, созданные с помощью DirectShapeManager, получить линии
            var elems = _previewCurveIds.Select(_doc.GetElement);
            var curvesFromDirectShapes = elems
                .Select(s => s.get_Geometry(new Options()).OfType<Curve>().FirstOrDefault()).Where(x => x != null);
            // Each earlier curve is broken into straight segments, so it can be checked together
            // with the crease lines in one call.
            var linesFromDirectShapes = curvesFromDirectShapes.SelectMany(TessellateToLines).ToList();

            return _selfIntersectorChecker
                .DoIntersectAnyCurveInPlane(curve, envLinesList.Concat(linesFromDirectShapes).ToList());
        }

        private IList<Line> TessellateToLines(Curve curve)
        {
            var listXyz = curve.Tessellate();
            // Points closer together than the XYZ offset are merged first, which keeps
            // Line.CreateBound from being handed a segment too short to build.
            var rTreeDistinctXYZ = _rTreeXyzComparer.InitialiseAndDistinct(listXyz, DoublesValues.GetXYZOffest(), false);
            var lines = new List<Line>();
            // n distinct points give n-1 consecutive segments; zero or one point gives an empty
            // list.
            for (var i = 0; i < rTreeDistinctXYZ.Count - 1; i++)
            {
                var start = rTreeDistinctXYZ[i];
                var end = rTreeDistinctXYZ[i + 1];
                lines.Add(Line.CreateBound(start, end));
            }

            return lines;
        }

        private bool IsSelfIntersecting(Curve curve)
        {
            return _selfIntersectorChecker.IsCurveSelfIntersectingInPlane(curve);
        }

        public IList<Curve> GetPreviewCurves()
        {
            // The curves are cloned, so callers get copies apart from the elements' geometry.
            return _previewCurveIds
                .Select(_doc.GetElement)
                .Select(s => s.get_Geometry(new Options()).OfType<Curve>().FirstOrDefault())
                .Where(x => x != null).Select(s => s.Clone()).ToList();
        }

        /// <summary>
        /// The preview curves, the preview points and the free point and free curve shapes are
        /// the preview's own elements.
        /// </summary>
        public bool IsPreviewElement(Element elem)
        {
            // A DirectShape that is missing falls back to InvalidElementId, which IsIdValid then
            // filters out along with deleted elements.
            var previewIds = _previewCurveIds
                .Concat(_previewPoints.Select(p => p.GetMainElemId()))
                .Append(_freePointDirectShape?.Id ?? ElementId.InvalidElementId)
                .Append(_freeCurveDirectShape?.Id ?? ElementId.InvalidElementId)
                .Where(IsIdValid);
            return previewIds.Contains(elem.Id);
        }

        public IList<ElementId> GetPreviewCurvesIds()
        {
            return _previewCurveIds;
        }

        public void AddPointToPreview(XYZ point)
        {
            var topoPoint = CreateTopoPoint(point);
            _previewPoints.Add(topoPoint);

            var splitLineDrawingMode = _viewModelManager.GetSplitLineDrawingMode();
            // Line and Tangent commit at 2 points and ArcByThreePoints at 3; Spline never commits
            // here.
            if (!CheckForCurveFinish(_previewPoints.Count, splitLineDrawingMode)) return;
            CreateAndAddCurveFromCurrentPreviewPoints();
            // Regenerate and refresh run only after a commit, so the new DirectShape shows at
            // once.
            _doc.Regenerate();
            _uiDoc.RefreshActiveView();
        }

        private void SetTangentDirection(Curve curve)
        {
            _tangentDirection = curve == null ? null : GetTangentDirectionFromEndPoint(curve);
        }

        private XYZ GetTangentDirectionFromEndPoint(Curve curve)
        {
            // A line has one direction, so no orientation check is needed.
            if (curve is Line) return ((Line)curve).Direction;
            var t = curve.GetEndParameter(1);
            // The derivative at the end parameter may point against the way the curve was drawn,
            // so it is checked against the last tessellated chord.
            var lastTangentDirection = curve.ComputeDerivatives(t, false).BasisX.Normalize();
            var points = curve.Tessellate();
            var firstPointCurve = points[points.Count - 2];
            var lastTangentDirectionOrientated =
                (points.LastOrDefault() - firstPointCurve).Normalize();
            // For example, if the chord runs +X and the derivative is -X, the dot product is
            // negative and the negated, +X, tangent is returned.
            if (lastTangentDirection.DotProduct(lastTangentDirectionOrientated) > 0)
                return lastTangentDirection;
            else
                return lastTangentDirection.Negate();
        }

        /// <summary>
        /// Spline returning false is what leaves a spline open until the commit method is called
        /// from outside.
        /// </summary>
        private bool CheckForCurveFinish(int previewPointsCount, SplitLineDrawMode splitLineDrawingMode)
        {
            switch (splitLineDrawingMode)
            {
                case SplitLineDrawMode.Line:
                    return previewPointsCount == 2;
                case SplitLineDrawMode.Tangent:
                    return previewPointsCount == 2;
                case SplitLineDrawMode.Spline:
                    return false;
                case SplitLineDrawMode.ArcByThreePoints:
                    return previewPointsCount == 3;
                default:
                    throw new ArgumentOutOfRangeException(nameof(splitLineDrawingMode), splitLineDrawingMode, null);
            }
        }

        public void SetFreePoint(XYZ point)
        {
            _freePointDirectShape.SetShape(new List<GeometryObject>() { Point.Create(point) });
            // The rubber-band curve runs through the buffered points plus the cursor point; with
            // an empty buffer only one point is passed and nothing is drawn.
            var curvePoints = _previewPoints.Select(s => s.XYZPoint).Append(point).ToList();
            RecreateFreeCurve(curvePoints);
        }

        public int GetPreviewPointsCount()
        {
            return _previewPoints.Count;
        }

        public void ClearPreviewPoints()
        {
            _topoPointsDeleter.Delete(_doc, _previewPoints);
            _previewPoints = new List<ITopoPoint>();
            _tangentDirection = null;
        }

        public void ClearPreviewPointsExceptFirst()
        {
            // The first point is kept as the anchor of the segment being redrawn;
            // _tangentDirection is left as it is.
            var toDelete = _previewPoints.Where((x, index) => index != 0).ToList();
            _topoPointsDeleter.Delete(_doc, toDelete);
            _previewPoints = new List<ITopoPoint>() { _previewPoints.FirstOrDefault() }.Where(x => x != null).ToList();
        }

        private void RecreateFreeCurve(IList<XYZ> points)
        {
            // The old rubber-band shape is cleared first, so a null curve below leaves nothing on
            // screen instead of a stale curve.
            if (IsLastFreeCurveValid()) ResetShapeLastFreeCurve();
            var splitLineDrawMode = _viewModelManager.GetSplitLineDrawingMode();
            var curve = CreateCurve(points, splitLineDrawMode);
            if (curve == null) return;
            _interfaceManager.SetLineStyle(curve, InnerLineStyle.CurvesPreviewLine);
            _directShapeCreator.SetShapeForAbsoluteVisibility(_freeCurveDirectShape, new List<GeometryObject>() { curve });
        }

        private Curve CreateCurve(IList<XYZ> points, SplitLineDrawMode splitLineDrawMode)
        {
            switch (splitLineDrawMode)
            {
                case SplitLineDrawMode.Line:
                    return CreatePreviewLine(points);
                case SplitLineDrawMode.Tangent:
                    // Tangent mode reads the end tangent left by the last committed curve.
                    return CreatePreviewTangent(points, _tangentDirection);
                case SplitLineDrawMode.Spline:
                    return CreateSpline(points);
                case SplitLineDrawMode.ArcByThreePoints:
                    return CreateArcByThreePoints(points);
                default:
                    throw new ArgumentOutOfRangeException(nameof(splitLineDrawMode), splitLineDrawMode, null);
            }
        }

        private Curve CreatePreviewLine(IList<XYZ> points)
        {
            // Only the first two points are used; points nearer each other than the XYZ offset
            // give null instead of a degenerate line.
            if (points.Count < 2 || points.Any(x => x == null)) return null;
            if (points[0].DistanceTo(points[1]) < DoublesValues.GetXYZOffest())
                return null;
            return Line.CreateBound(points[0], points[1]);
        }

        private Curve CreatePreviewTangent(IList<XYZ> points, XYZ tangentDirection)
        {
            try
            {
                if (!points.Any()) return null;

                // With no tangent yet, the first segment in Tangent mode is a plain line.
                if (tangentDirection == null) return CreatePreviewLine(points);

                var p1 = points[0];
                var p2 = points[1];
                // The arc is built flat at elevation 0, and heights are put back afterward by
                // ElevateArc.
                var p11 = GeomUtils.SetElevation(p1, 0);
                
                var zDirToTangentDirection = XYZ.BasisZ.CrossProduct(tangentDirection).Normalize();

                // The arc's centre lies on this line through the start point, perpendicular to the
                // tangent in plan.
                var p3 = Line.CreateUnbound(p11, zDirToTangentDirection);
                var p22 = GeomUtils.SetElevation(p2, 0);

                var dirp11p22 = (p22 - p11).Normalize();
                
                var zDirToP11p22 = XYZ.BasisZ.CrossProduct(dirp11p22).Normalize();
                
                var p2Plus0 = (p22 + p11) / 2;
                // The centre is also on the perpendicular bisector of the chord from start to end,
                // so it is where the two lines cross.
                var p4 = Line.CreateUnbound(p2Plus0, zDirToP11p22);


                var result = p3.Intersect( p4, out var resultArray);
                // Anything other than Overlap means no single crossing point, for instance when
                // the end lies straight ahead on the tangent line, and no arc is made.
                if (!result.Equals(SetComparisonResult.Overlap)) return null;
                var outPoints = resultArray.Cast<IntersectionResult>().FirstOrDefault()?.XYZPoint;

                if (outPoints == null) return null;

                var radius = outPoints.DistanceTo(p11);
                // This is a first guess for a point on the arc, at the radius from the centre
                // toward the chord midpoint.
                var bb1 = outPoints + (p2Plus0 - outPoints).Normalize() * radius;
                var dirToStart = (p11 - outPoints).Normalize();
                var extended = dirToStart.CrossProduct(tangentDirection);
                var bb11 = dirToStart.CrossProduct(p2Plus0 - outPoints);

                // If the tangent turns the other way than the centre-to-midpoint direction in
                // plan, the arc runs round the far side, so the middle point is mirrored through
                // the centre.
                if (Math.Sign(extended.Z) != Math.Sign(bb11.Z))
                {
                    bb1 = outPoints - (p2Plus0 - outPoints).Normalize() * radius;
                }

                // Arc.Create takes the two ends first and then a point on the arc.
                var arc = Arc.Create(p11, p22, bb1);

                return ElevateArc(arc, points[0].Z, points[1].Z);
            }
            catch { return null; }
        }

        private Curve ElevateArc(Arc arc, double startElevation, double finElevation)
        {
            var tessPoints = arc.Tessellate();
            var points = new List<XYZ>();

            var p1 = arc.GetEndParameter(0);
            var p2 = arc.GetEndParameter(1);
            foreach (var p in tessPoints)
            {
                // t is the point's share of the parameter range, from 0 at the start to 1 at the
                // end.
                var t = (arc.Project(p).Parameter - p1) / (p2 - p1);

                // Heights grow linearly along the arc: with a start at 0, an end at 10 and t =
                // 0.5, the point is set to 5.
                var el = startElevation + (finElevation - startElevation) * t;
                points.Add(GeomUtils.SetElevation(p, el));
            }
            
            // The elevated points are joined by a Hermite spline because the arc itself stays in
            // one plane.
            return HermiteSpline.Create(points, false);
        }

        private Curve CreateSpline(IList<XYZ> points)
        {
            try
            {
                // HermiteSpline.Create throws on input it cannot use, and the catch turns that
                // into null.
                var newCurve = HermiteSpline.Create(points, false);
                return newCurve;
            }
            catch { return null; }
        }

        private Curve CreateArcByThreePoints(IList<XYZ> points)
        {
            // With only two points so far, the rubber band shows a straight line; one point fails
            // on the index and gives null.
            if (points.Count == 2) return CreatePreviewLine(points);

            try
            {
                // Collinear points cannot define an arc, so Arc.Create throws and null is
                // returned.
                var curve = Arc.Create(points[0], points[1], points[2]);
                return curve;
            }
            catch { return null; }
        }

        private void ResetShapeLastFreeCurve()
        {
            _directShapeCreator.SetShapeForAbsoluteVisibility(_freeCurveDirectShape, new List<GeometryObject>());
        }

        private bool IsLastFreeCurveValid()
        {
            return _freePointDirectShape != null ? IsIdValid(_freeCurveDirectShape.Id) : false;
        }

        private ITopoPoint CreateTopoPoint(XYZ point)
        {
            return _topoPointsFactory.GetTopoPoint(_doc, point, true);
        }

        private void ResetShapeFreePoint()
        {
            _freePointDirectShape.SetShape(new List<GeometryObject>());
        }

        private bool IsLastFreePointValid()
        {
            // Checks only that the element object is still usable, not its id.
            return _freePointDirectShape?.IsValidObject == true;
        }

        private bool IsIdValid(ElementId id)
        {
            // An invalid id, or an id whose element is missing or no longer valid, counts as not
            // valid.
            if (id != ElementId.InvalidElementId)
            {
                var elem = _doc.GetElement(id);
                return elem != null && elem?.IsValidObject == true;
            }

            return false;
        }
    }
}
